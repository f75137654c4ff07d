/*
 * Lets the passenger add a payment method, either by opening the card page or by running the
 * PayPal future-payments flow. OnNavigatedTo stores the caller's use mode and electronic-payment
 * flag, so it must run before either command. The card command passes both values on to the card
 * page. For PayPal, the consent code goes to the account service. The app then returns two pages
 * with the new method when the use mode is one of three selection flows, or goes back one page
 * otherwise.
 */
using System;
using System.Threading.Tasks;
using Rensaria.Services.Abstractions;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using PayPal.Forms;
using PayPal.Forms.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Views.Popups;

namespace LorneTix.Passenger.ViewModels
{
    public class AddPaymentMethodPageViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Only overwritten when the parameter is present, so a value from an earlier visit stays.
        /// Its prefix decides where a PayPal result is sent.
        /// </summary>
        private string _useMode;
        /// <summary>
        /// Null means the caller did not pass the flag. It is passed back on every exit so the flag
        /// survives the round trip.
        /// </summary>
        private bool? _forceAllowElectronicPayments;
        private readonly IAccountService _accountService;

        #endregion

        #region Commands

        public DelegateCommand AddCreditCardCommand { get; }
        public DelegateCommand AddPaypalAccountCommand { get; }

        #endregion

        #region Constructors

        public AddPaymentMethodPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ISettingsService settingsService,
            IAccountService accountService)
            : base(navigationService, pageDialogService, settingsService)
        {
            _accountService = accountService;

            AddCreditCardCommand = new DelegateCommand(
                async () =>
                {
                    await SafeExecuteAsync(
                        async () =>
                        {
                            // Forwarding both values lets the card page return the same way the
                            // PayPal path does below.
                            var parameters = new NavigationParameters
                            {
                                { "useMode", _useMode },
                                { "forceAllowElectronicPayments", _forceAllowElectronicPayments },
                            };

                            await NavigationService.NavigateToViewModelAsync<AddCreditCardPageViewModel>(parameters);
                        });
                });

            AddPaypalAccountCommand = new DelegateCommand(
                async () =>
                {
                    await AddPaypalAccountAsync();
                });
        }

        #endregion

        #region Overrides

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.ContainsKey("useMode"))
            {
                _useMode = parameters.GetValue<string>("useMode");
            }

            // Reset before reading so that a flag from a previous visit is not reused when this
            // navigation omits it.
            _forceAllowElectronicPayments = null;
            if (parameters.ContainsKey("forceAllowElectronicPayments"))
            {
                _forceAllowElectronicPayments = parameters.GetValue<bool>("forceAllowElectronicPayments");
            }
        }

        #endregion

        #region Methods

        private async Task AddPaypalAccountAsync()
        {
            // Asks PayPal for future-payment consent. The result status is Cancelled, Error or
            // Successful, and the code below relies on that.
            var paypalResponse = await CrossPayPalManager.Current.RequestFuturePayments();

            // A user cancel returns quietly, with no dialog, and leaves the user on this page.
            if (paypalResponse.Status == PayPalStatus.Cancelled)
            {
                return;
            }

            if (paypalResponse.Status == PayPalStatus.Error)
            {
                // Shows PayPal's own error text, then stays on this page.
                await DialogPopup.ShowError("Error", paypalResponse.ErrorMessage, "OK");
                return;
            }

            // otherwise paypalResponse.Status == PayPalStatus.Successful

            var paypalInfo = await _accountService.SetPayPalToken(paypalResponse.ServerResponse.Response.Code);

            // For example, a use mode of "selectPaymentMethodForRide" matches a prefix and takes
            // this branch, while null, blank or "settings" takes the else branch.
            if (!string.IsNullOrWhiteSpace(_useMode) &&
                (_useMode.StartsWith("selectPaymentMethod") ||
                _useMode.StartsWith("selectVerificationMethod") ||
                _useMode.StartsWith("selectElectronicPaymentMethod")))
            {
                // The new method is converted to a PaymentMethodViewModel so the selecting page
                // can use it directly.
                var parameters = new NavigationParameters
                {
                    { "useMode", _useMode },
                    { "forceAllowElectronicPayments", _forceAllowElectronicPayments },
                    { "PaymentMethodViewModel", PaymentMethodViewModel.FromPayPalViewModel(paypalInfo) },
                };

                // The relative URI "../../" goes back two pages, skipping the page that opened
                // this one, and hands the parameters to the page below it.
                await NavigationService.NavigateAsync("../../", parameters);
            }
            else
            {
                var parameters = new NavigationParameters
                {
                    { "forceAllowElectronicPayments", _forceAllowElectronicPayments },
                };

                // Only the flag goes back here, with no payment method attached.
                await NavigationService.GoBackAsync(parameters);
            }
        }

        #endregion
    }
}
