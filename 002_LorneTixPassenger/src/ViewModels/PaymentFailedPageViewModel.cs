/*
 * Backs the page shown after a ride payment fails, holding the failed ride in Model and the
 * replacement payment method in PaymentMethod, both of which RetryPaymentAsync reads. The ride
 * arrives either as a navigation parameter or inside a push notification. If the ride carries both
 * a ReturnUrl and a PaymentIdentId, the page moves straight on to the 3-D Secure page. Otherwise
 * the user picks a method on the wallet page, which returns it through OnNavigatedTo, and retries.
 * Block and unblock notifications only show a dialog.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using LorneTix.Passenger.Interfaces;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using LorneTix.Passenger.Views.Popups;
using Newtonsoft.Json.Linq;
using PayPal.Forms;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using PaymentMethodViewModel = LorneTix.Passenger.Models.PaymentMethodViewModel;

namespace LorneTix.Passenger.ViewModels
{
    public class PaymentFailedPageViewModel : ViewModelBase,
        INotificationProcessor
    {
        private ClientRatingViewModel _clientRatingViewModel;
        private readonly IClientService _clientService;

        public ClientRatingViewModel Model
        {
            get => _clientRatingViewModel;
            set => SetProperty(ref _clientRatingViewModel, value);
        }

        /// <summary>
        /// Starts as the Empty instance rather than null; the retry command and RetryPaymentAsync
        /// treat both null and Empty as no method chosen.
        /// </summary>
        private PaymentMethodViewModel _paymentMethod = PaymentMethodViewModel.Empty;

        public PaymentMethodViewModel PaymentMethod
        {
            get => _paymentMethod;
            set => SetProperty(ref _paymentMethod, value);
        }

        public DelegateCommand RetryPaymentCommand { get; }
        public DelegateCommand ChangePaymentMethodCommand { get; }
        public DelegateCommand AuthorizePaymentCommand { get; }

        public PaymentFailedPageViewModel(INavigationService navigationService,
            IPageDialogService pageDialogService,
            ISettingsService settingsService,
            IClientService clientService) : base(navigationService, pageDialogService, settingsService)
        {
            _clientService = clientService;

            // The wallet's selection comes back through the last branch of OnNavigatedTo, keyed by
            // nameof(PaymentMethodViewModel).
            ChangePaymentMethodCommand = new DelegateCommand(async () =>
            {
                await NavigationService.NavigateAsync(NavigationHelper.PageOfViewModel<WalletPageViewModel>(),
                    new NavigationParameters { { "useMode", "selectPaymentMethod" } });
            });

            // The key nameof(ClientRatingViewModel) is the same "ClientRatingViewModel" string
            // that OnNavigatedTo reads, so the ride can be handed back and forth.
            AuthorizePaymentCommand = new DelegateCommand(async () =>
            {
                await NavigationService.NavigateAsync(NavigationHelper.PageOfViewModel<Secure3dPageViewModel>(),
                    new NavigationParameters { { nameof(ClientRatingViewModel), Model } });
            });

            // ObservesProperty re-evaluates CanExecute whenever IsBusy or PaymentMethod raises a
            // change, so the button enables once a non-Empty method is set and the page is idle.
            RetryPaymentCommand = new DelegateCommand(async () => { await SafeExecuteAsync(() => RetryPaymentAsync(false)); },
                    () => !IsBusy && PaymentMethod != null && PaymentMethod != PaymentMethodViewModel.Empty)
                .ObservesProperty(() => IsBusy).ObservesProperty(() => PaymentMethod);
        }

        public override Task<bool> CanProcess(IDictionary<string, object> args)
        {
            try
            {
                // If the "Type" key is missing or its value is not a string, this throws; the
                // catch turns that into false.
                var type = (string)args["Type"];
                // Only these two types are accepted, and the comparison is ordinal, so
                // "blockedclient" returns false.
                return Task.FromResult(string.CompareOrdinal(type, "BlockedClient") == 0 ||
                                       string.CompareOrdinal(type, "PaymentFailedWaitingForClientPayment") == 0);
            }
            catch (Exception ex)
            {
                TrackError(ex);
            }
            return Task.FromResult(false);
        }

        public override async Task ProcessNotification(IDictionary<string, object> data)
        {
            try
            {
                // The check is repeated so a direct call with unrelated data returns early; the
                // finally block still clears the stored notification in that case.
                if (!await CanProcess(data)) return;

                var notificationType = (string)data["Type"];
                // Assigns the field directly, so no property-changed event is raised here; the
                // navigation below reads it back through Model. A block push carries no ride, so
                // the page keeps the ride it retries.
                var model = Newtonsoft.Json.JsonConvert.DeserializeObject<ClientRatingViewModel>((string)data["Data"]);
                if (string.CompareOrdinal(notificationType, "BlockedClient") != 0)
                {
                    _clientRatingViewModel = model;
                }

                // This tests the freshly parsed payload, but navigation passes Model, which for a
                // BlockedClient push is the previously held ride. A payload of "null" makes model
                // null, and the resulting exception is caught below.
                if (!string.IsNullOrEmpty(model.ReturnUrl) && !string.IsNullOrEmpty(model.PaymentIdentId))
                {                  
                    // BeginInvokeOnMainThread does not wait, so the method returns, and the
                    // finally block runs, before the popups close and navigation happens.
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        Vibration.Vibrate();
                        await PopupNavigation.Instance.SafePopAllAsync();
                        await NavigationService.SafeNavigateAsync(NavigationHelper.PageOfViewModel<Secure3dPageViewModel>(),
                            new NavigationParameters { { nameof(ClientRatingViewModel), Model } });
                    });
                }
                else
                {
                    if (string.CompareOrdinal(notificationType, "PaymentFailedWaitingForClientPayment") == 0)
                    {
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await DialogPopup.ShowError("Ooops!", "Payment failed!", "OK");
                        });
                        return;
                    }

                    if (string.CompareOrdinal(notificationType, "BlockedClient") == 0)
                    {
                        // Blocked is read from the raw JSON by exact key name. If the key is
                        // absent, no dialog is shown.
                        if (JObject.Parse((string)data["Data"]).TryGetValue("Blocked",
                            StringComparison.Ordinal, out var blockedToken))
                        {
                            // ToObject<bool> throws on a non-boolean token, and the outer catch
                            // absorbs it.
                            if (blockedToken.ToObject<bool>())
                            {
                                MainThread.BeginInvokeOnMainThread(async () =>
                                {
                                    await DialogPopup.Show("dlg_cancel.png", "YOUR ACCOUNT WAS BLOCKED", "please contact us", "Ok");
                                });
                                return;
                            }

                            MainThread.BeginInvokeOnMainThread(async () =>
                            {
                                await DialogPopup.Show("dlg_cancel.png", "YOUR ACCOUNT WAS UN-BLOCKED", "", "Ok");
                            });
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                TrackError(ex);
            }
            finally
            {
                // Runs on every path, including the early returns and caught exceptions.
                PassengerService.ClearStoredNotification();
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            var mode = parameters.GetNavigationMode();

            // This mode is checked before the navigation mode, so it wins even on a New
            // navigation. It retries at once with Check3DSecure true, using the PaymentIdentId of
            // the ride that was passed in.
            if (parameters.GetValue<string>("useMode") == "ProceedWithPayment")
            {
                Model = parameters.GetValue<ClientRatingViewModel>("ClientRatingViewModel");
                if (Model == null)
                {
                    // Nothing in this method catches this, so a missing ride makes the navigation
                    // fail.
                    throw new ArgumentNullException("ClientRatingViewModel");
                }

                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    // Open popups are closed before the retry request is sent.
                    await PopupNavigation.Instance.SafePopAllAsync();

                    await SafeExecuteAsync(() => RetryPaymentAsync(true));
                });

                return;
            }

            if (mode == NavigationMode.New)
            {
                Model = parameters.GetValue<ClientRatingViewModel>("ClientRatingViewModel");
                if (Model == null)
                {
                    throw new ArgumentNullException("ClientRatingViewModel");
                }

                // Reads the backing field that the Model setter has just assigned; the test
                // matches the one in ProcessNotification.
                if (!string.IsNullOrEmpty(_clientRatingViewModel.ReturnUrl) && !string.IsNullOrEmpty(_clientRatingViewModel.PaymentIdentId))
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        Vibration.Vibrate();
                        await PopupNavigation.Instance.SafePopAllAsync();
                        await NavigationService.SafeNavigateAsync(NavigationHelper.PageOfViewModel<Secure3dPageViewModel>(),
                            new NavigationParameters { { nameof(ClientRatingViewModel), Model } });
                    });
                }

                return;
            }

            //we come from payment selection page
            if (parameters.ContainsKey(nameof(PaymentMethodViewModel)))
            {
                PaymentMethod = parameters.GetValue<PaymentMethodViewModel>(nameof(PaymentMethodViewModel));
            }
        }

        /// <summary>
        /// Builds one of two request shapes. The flag selects a retry with the chosen method or a
        /// 3-D Secure confirmation for the ride in Model.
        /// </summary>
        private async Task RetryPaymentAsync(bool Check3DSecure)
        {
            if (!Check3DSecure)
            {
                // Repeats the command's CanExecute rule, so a call made while no method is chosen
                // sends nothing.
                if (PaymentMethod == null || PaymentMethod == PaymentMethodViewModel.Empty) return;

                var paymentMethodType = PaymentMethod.PaymentMethodType;

                // Only the field that matches the method type is filled. A CreditCard retry sends
                // the card Id and an empty PayPal id. A PayPal retry sends an empty card id and
                // the PayPal client metadata id. Any other type sends both as empty strings.
                await _clientService.RetryPayment(
                    new RetryPaymentBindingModel
                    {
                        BookingId = Model.DriverBookingId,
                        PaymentMethod = PaymentMethod.PaymentMethodType,
                        StripeCardId = paymentMethodType == PaymentMethodExtended.CreditCard
                            ? PaymentMethod.CardInfo.Id
                            : string.Empty,
                        PayPalClientMetadataId = paymentMethodType == PaymentMethodExtended.PayPal
                            ? CrossPayPalManager.Current.ClientMetadataId
                            : string.Empty
                    });
            }
            else
            {
                // The 3-D Secure retry sends only the booking id, the flag and
                // Model.PaymentIdentId, with no payment method fields, so it does not depend on
                // PaymentMethod.
                await _clientService.RetryPayment(
                    new RetryPaymentBindingModel
                    {
                        BookingId = Model.DriverBookingId,
                        Check3DSecure = true,
                        PaymentIdentId = Model.PaymentIdentId
                    });
            }

        }
    }
}
