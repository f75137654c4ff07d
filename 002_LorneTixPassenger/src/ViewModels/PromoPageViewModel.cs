/*
 * Lets a passenger view, check and redeem a promo code. On arrival GetPromo loads the client's
 * current code and shows its usage details if the code can still be used. While the user types, a
 * throttled observer of Promo changes asks the client service whether the entry is valid, and that
 * result gates ActivatePromoCommand. Redeeming calls the service and then reloads through
 * GetPromo.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Rensaria.Services.Abstractions;
using LorneTix.Passenger.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace LorneTix.Passenger.ViewModels
{
	public class PromoPageViewModel : ViewModelBase
    {
        private readonly IAccountService _accountService;
        private readonly IClientService _clientService;
        private bool _isPromoCodeValid;
        private bool _isDetailsVisible;
        private int _timesUsed;
        private int _maximumUses;
        private DateTime? _expirationDate;
        private string _promo;
        /// <summary>
        /// The subscription created in the constructor that runs validation as the user types.
        /// </summary>
        private IDisposable _throttledTyping;
        private bool _isButtonVisible = true;
        private bool _promoCodeEntryFocused;

        public PromoPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ISettingsService settingsService,
            IAccountService accountService,
            IClientService clientService)
            : base(navigationService, pageDialogService, settingsService)
        {
            _accountService = accountService;
            _clientService = clientService;

            BackCommand = new DelegateCommand(async () => await NavigationService.GoBackAsync());
            ActivatePromoCommand = new DelegateCommand(async () => await SafeExecuteAsync(ActivatePromo), () => !IsBusy && IsPromoCodeValid)
                .ObservesProperty(() => IsBusy)
                .ObservesProperty(() => IsPromoCodeValid);

            GetPromoCodeCommand = new DelegateCommand(async () => await SafeExecuteAsync(GetPromo), () => !IsBusy).ObservesProperty(() => IsBusy);

            // Throttle waits until Promo has been unchanged for one second, so the check runs once
            // per pause rather than per keystroke. The callback is posted from the Rx scheduler
            // thread to the UI thread.
            _throttledTyping = Observable.FromEventPattern<PropertyChangedEventArgs>(this, nameof(PropertyChanged))
                .Where(e => e.EventArgs.PropertyName == nameof(Promo))
                .Throttle(TimeSpan.FromSeconds(1))
                .Subscribe(x => Device.BeginInvokeOnMainThread(async () =>
                {
                    // Entries shorter than 8 characters are marked invalid without a service call.
                    // For example "SUMMER" (6 characters) fails here, and an 8-character entry
                    // goes on to ValidatePromo.
                    if (Promo.Length < 8)
                    {
                        IsPromoCodeValid = false;
                        return;
                    }

                    await ValidatePromo();
                }));
        }

        public DelegateCommand BackCommand { get; }

        public DelegateCommand ActivatePromoCommand { get; }

        public DelegateCommand GetPromoCodeCommand { get; }

        public string Promo
        {
            get => _promo;
            set => SetProperty(ref _promo, value, () => RaisePropertyChanged(nameof(IsErrorVisible)));
        }

        public bool IsPromoCodeValid
        {
            get => _isPromoCodeValid;
            set => SetProperty(ref _isPromoCodeValid, value, () => RaisePropertyChanged(nameof(IsErrorVisible)));
        }

        /// <summary>
        /// Example: after "ABC" is typed and judged invalid, the error shows; an empty Promo hides
        /// it whatever the validity.
        /// </summary>
        public bool IsErrorVisible => !IsPromoCodeValid && !string.IsNullOrEmpty(Promo);

        public bool IsDetailsVisible
        {
            get => _isDetailsVisible;
            set => SetProperty(ref _isDetailsVisible, value);
        }

        public int TimesUsed
        {
            get => _timesUsed;
            set => SetProperty(ref _timesUsed, value);
        }

        public int MaximumUses
        {
            get => _maximumUses;
            set => SetProperty(ref _maximumUses, value);
        }

        public DateTime? ExpirationDate
        {
            get => _expirationDate;
            set => SetProperty(ref _expirationDate, value);
        }

        public bool IsButtonVisible
        {
            get => _isButtonVisible;
            set => SetProperty(ref _isButtonVisible, value);
        }



        private async Task GetPromo()
        {
            var promoCodeInfo = await _clientService.GetClientPromoCode();

            // A code counts only if it exists, is active, has not expired by local time and has
            // uses left: with 3 of 5 used it passes, and with 5 of 5 it fails.
            if (promoCodeInfo != null && promoCodeInfo.Active && promoCodeInfo.Expiration >= DateTime.Now && promoCodeInfo.CurrentNumberOfUsages < promoCodeInfo.MaxNumberOfUsages)
            {
                // Writing the field skips the setter's IsErrorVisible notification, which the
                // IsPromoCodeValid assignment below raises instead. The Promo notification still
                // reaches the typing observer, so the code is checked again a second later.
                _promo = promoCodeInfo.Code;
                RaisePropertyChanged(nameof(Promo));
                IsPromoCodeValid = true;
                IsDetailsVisible = true;
                TimesUsed = promoCodeInfo.CurrentNumberOfUsages;
                MaximumUses = promoCodeInfo.MaxNumberOfUsages;
                ExpirationDate = promoCodeInfo.Expiration;
                // Hides the fetch button once a usable code is shown.
                IsButtonVisible = false;
            }
            else
            {
                // Only validity is reset here; the details, the counts and the entered text keep
                // their earlier values.
                IsPromoCodeValid = false;
            }
        }

        private async Task ValidatePromo()
        {
            try
            {
                IsBusy = true;
                // While the check runs, IsBusy disables both service-backed commands.
                IsPromoCodeValid = await _clientService.IsValidPromoCode(Promo);
            }
            catch (Exception)
            {
                // Any failure during the check, of any kind, marks the code as invalid.
                IsPromoCodeValid = false;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ActivatePromo()
        {
            await _clientService.RedeemPromoCode(Promo);
            // Reloads so that the details show the redeemed code's usage and expiry.
            await GetPromo();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            GetPromoCodeCommand.Execute();
        }
    }
}
