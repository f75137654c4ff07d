/*
 * Drives the wallet page from navigation. Each forward arrival stores the mode and the
 * electronic-payment override, and every arrival, including a return from another page, reloads
 * the list. The reload disables each non-cash method when electronic payments are not allowed. The
 * stored mode is read by both the select command, which pops back with the tapped method only in a
 * select mode, and the add command, which passes it on. Deleting asks first, removes a card or the
 * PayPal link through the API, and then drops the entry from the list.
 */
using System.Linq;
using System.Threading.Tasks;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using MvvmHelpers;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Rensaria.Services;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using PaymentMethodViewModel = LorneTix.Passenger.Models.PaymentMethodViewModel;

namespace LorneTix.Passenger.ViewModels
{
    /// <summary>
    /// The passenger's payment methods. From the menu it lists, adds and deletes them; with a
    /// "useMode" starting "select…" a tap hands the method back to the page that opened it.
    /// Cards and PayPal are offered only when the app configuration allows electronic payments
    /// or the caller forces them with "forceAllowElectronicPayments".
    /// </summary>
    public class WalletPageViewModel : ViewModelBase
    {
        private readonly PassengerService _passengerService;
        private readonly IHelperService _helperService;
        private readonly ApiServices _apiServices;
        /// <summary>
        /// Written only on forward navigation. A null mode gives the default title, keeps cash in
        /// the list and turns selection off.
        /// </summary>
        private string _useMode;
        /// <summary>
        /// Null means the caller passed nothing. Only true forces electronic methods on; both false
        /// and null fall back to the app configuration at refresh time.
        /// </summary>
        private bool? _forceAllowElectronicPayments;
        private bool _isRefreshing;

        public WalletPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ISettingsService settingsService,
            PassengerService passengerService, IHelperService helperService, ApiServices apiServices)
            : base(navigationService, pageDialogService, settingsService)
        {
            _passengerService = passengerService;
            _helperService = helperService;
            _apiServices = apiServices;

            // The can-execute check uses IsRefreshing, so a bound refresh control is disabled
            // while a reload runs.
            RefreshPaymentMethodsCommand = new DelegateCommand(async () => await RefreshPaymentMethodsAsync(), () => !IsRefreshing)
                .ObservesProperty(() => IsRefreshing);
            AddNewPaymentMethodCommand = new DelegateCommand(async () => await SafeExecuteAsync(AddNewPaymentMethodAsync), () => !IsBusy)
                .ObservesProperty(() => IsBusy);
            SelectPaymentMethodCommand = new DelegateCommand<PaymentMethodViewModel>(async x => await SafeExecuteAsync(() => SelectPaymentMethodAsync(x)),
                x => !IsBusy)
                .ObservesProperty(() => IsBusy);
            // Has no can-execute check. The method guards each entry itself through the entry's
            // DeleteEnabled flag.
            DeletePaymentMethodCommand = new DelegateCommand<PaymentMethodViewModel>(async x => await SafeExecute(() => DeletePaymentMethodAsync(x)));
        }

        public ObservableRangeCollection<PaymentMethodViewModel> PaymentMethods { get; } = new ObservableRangeCollection<PaymentMethodViewModel>();

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public string AddMethodText => "ADD PAYMENT METHOD";

        public string TitleUseModeText
        {
            get
            {
                switch (_useMode)
                {
                    case "selectPaymentMethod":
                        return "SELECT A PAYMENT METHOD";
                    case "selectVerificationMethod":
                        return "SELECT A VERIFICATION METHOD";
                    case "selectElectronicPaymentMethod":
                        return "SELECT A CARD OR PAYPAL";
                    default:
                        return "YOUR PAYMENT METHODS";
                }
            }
        }

        public DelegateCommand RefreshPaymentMethodsCommand { get; }
        public DelegateCommand AddNewPaymentMethodCommand { get; }
        public DelegateCommand<PaymentMethodViewModel> SelectPaymentMethodCommand { get; }
        public DelegateCommand<PaymentMethodViewModel> DeletePaymentMethodCommand { get; }

        /// <summary>
        /// Case-sensitive prefix test: "selectPaymentMethod" counts, while a null, empty or
        /// whitespace mode does not.
        /// </summary>
        private bool IsSelectMode => !string.IsNullOrWhiteSpace(_useMode) && _useMode.StartsWith("select");

        /// <summary>
        /// Cash is not offered when only a card or PayPal will do.
        /// </summary>
        private bool IncludeCash => _useMode != "selectVerificationMethod" && _useMode != "selectElectronicPaymentMethod";

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Coming back from adding a method keeps the mode the wallet was opened with.
            if (parameters.GetNavigationMode() != NavigationMode.Back)
            {
                _useMode = parameters.GetValue<string>("useMode");
                // Stored as null when the key is absent. Absent and explicit false behave the same
                // here and differ only in what is forwarded to the add page.
                _forceAllowElectronicPayments = parameters.ContainsKey("forceAllowElectronicPayments")
                    ? parameters.GetValue<bool>("forceAllowElectronicPayments")
                    : (bool?)null;
                RaisePropertyChanged(nameof(TitleUseModeText));
            }

            // Runs on back navigation too, so a method added on the next page appears on return.
            RefreshPaymentMethodsCommand.Execute();
        }

        private async Task RefreshPaymentMethodsAsync()
        {
            try
            {
                IsRefreshing = true;
                await SafeExecute(async () =>
                {
                    // The forced flag short-circuits, so the configuration is fetched only when
                    // the caller did not pass true.
                    var allowElectronic = _forceAllowElectronicPayments == true
                                          || (await _helperService.GetAppConfigurationAuthorized()).AllowElectronicPayments;

                    // IncludeCash leaves cash out of the request in the verification and
                    // electronic-only modes.
                    var items = (await _passengerService.GetPaymentMethods(true, IncludeCash)).Items;
                    foreach (var item in items)
                    {
                        // Entries are kept but disabled. With electronic payments off only cash
                        // stays enabled, and SelectPaymentMethodAsync ignores taps on the rest.
                        item.IsEnabled = allowElectronic || item.PaymentMethodType == PaymentMethodExtended.Cash;
                    }

                    PaymentMethods.ReplaceRange(items);
                });
            }
            finally
            {
                // Reset in finally, so the refresh control is released whatever the inner call
                // does.
                IsRefreshing = false;
            }
        }

        private Task AddNewPaymentMethodAsync()
        {
            // Forwards the mode and the override unchanged, null included, so the add page gets
            // the same rules. On return OnNavigatedTo keeps the stored mode and reloads.
            return NavigationService.NavigateToViewModelAsync<AddPaymentMethodPageViewModel>(new NavigationParameters
            {
                { "useMode", _useMode },
                { "forceAllowElectronicPayments", _forceAllowElectronicPayments },
            });
        }

        /// <summary>
        /// Outside a selection the list is only shown, so a tap does nothing.
        /// </summary>
        private async Task SelectPaymentMethodAsync(PaymentMethodViewModel paymentMethod)
        {
            // Also rejects entries disabled by the refresh, for example a card while electronic
            // payments are off.
            if (paymentMethod == null || !paymentMethod.IsEnabled || !IsSelectMode)
            {
                return;
            }

            // The chosen method goes back under the key "PaymentMethodViewModel", which the
            // opening page has to read.
            await NavigationService.GoBackAsync(new NavigationParameters
            {
                { nameof(PaymentMethodViewModel), paymentMethod }
            });
        }

        private async Task DeletePaymentMethodAsync(PaymentMethodViewModel paymentMethod)
        {
            // DeleteEnabled doubles as a busy flag: while this entry's delete runs it is false, so
            // a second call on it returns here.
            if (paymentMethod == null || !paymentMethod.DeleteEnabled)
            {
                return;
            }

            if (!await PageDialogService.DisplayAlertAsync("Payment", $"Do you want to remove {paymentMethod.Name} ?", "Yes", "No"))
            {
                return;
            }

            try
            {
                paymentMethod.DeleteEnabled = false;

                // Cards are removed by id and PayPal by clearing its refresh token. Any other
                // type, such as cash, is only dropped from the list.
                if (paymentMethod.PaymentMethodType == PaymentMethodExtended.CreditCard)
                {
                    await _apiServices.DeleteCard(paymentMethod.CardInfo.Id);
                }
                else if (paymentMethod.PaymentMethodType == PaymentMethodExtended.PayPal)
                {
                    await _apiServices.ClearPayPalRefreshToken();
                }

                // Reached only if the API call did not throw, so a failed delete leaves the entry
                // shown.
                PaymentMethods.Remove(paymentMethod);
            }
            finally
            {
                // Restored after both success and failure, so a failed delete can be tried again.
                paymentMethod.DeleteEnabled = true;
            }
        }
    }
}
