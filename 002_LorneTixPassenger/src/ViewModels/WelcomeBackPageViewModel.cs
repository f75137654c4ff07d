/*
 * Signs in the account handed over by the previous page and then routes the user by client status,
 * or passes that same account on to phone verification for a password reset. OnNavigatedTo must
 * have received an AccountModel before either command runs, because both commands dereference it
 * directly. The typed password is cleared after a successful login. An error result from the
 * status lookup is thrown into the command's SafeExecuteAsync wrapper, so no navigation follows.
 */
using System.Threading.Tasks;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Internals;

namespace LorneTix.Passenger.ViewModels
{
    /// <summary>
    /// Sign-in of a known phone number with its password, or the way to reset a forgotten one.
    /// </summary>
    public class WelcomeBackPageViewModel : ViewModelBase
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly PassengerService _passengerService;
        private AccountModel _accountModel;
        private string _password;

        /// <summary>
        /// Uses null-conditional access, so before an account arrives the text is a single space:
        /// null + " " + null.
        /// </summary>
        public string PhoneNumber => _accountModel?.CountryCode + " " + _accountModel?.PhoneNumber;

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public DelegateCommand SignInCommand { get; }

        public DelegateCommand ForgotPasswordCommand { get; }

        public WelcomeBackPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ISettingsService settingsService,
            IAuthenticationService authenticationService, PassengerService passengerService)
            : base(navigationService, pageDialogService, settingsService)
        {
            _authenticationService = authenticationService;
            _passengerService = passengerService;

            // Disabled while busy or while the password is empty, and re-evaluated whenever either
            // property changes.
            SignInCommand = new DelegateCommand(async () => await SafeExecuteAsync(SignInAsync),
                () => !IsBusy && !string.IsNullOrEmpty(Password)).ObservesProperty(() => IsBusy).ObservesProperty(() => Password);
            ForgotPasswordCommand = new DelegateCommand(async () => await SafeExecuteAsync(ForgotPasswordAsync),
                () => !IsBusy).ObservesProperty(() => IsBusy);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.ContainsKey(nameof(AccountModel)))
            {
                _accountModel = parameters.GetValue<AccountModel>(nameof(AccountModel));
                RaisePropertyChanged(nameof(PhoneNumber));
            }
        }

        private async Task SignInAsync()
        {
            await _authenticationService.Login(_accountModel.GetIdentifier(), Password);
            // Cleared only after Login returns; if Login throws, the typed password stays for
            // another try.
            Password = null;

            var navigationData = await _passengerService.GetNavigationByClientStatus();
            if (navigationData.Type == NavigationDataType.Error)
            {
                // Rethrows the exception the lookup carried, which skips the navigation below.
                throw navigationData.Exception;
            }

            await NavigationService.SafeNavigateAsync(navigationData.Uri, navigationData.Parameters);
        }

        /// <summary>
        /// A reset starts with a new code sent to the phone.
        /// </summary>
        private Task ForgotPasswordAsync()
        {
            // Marks the reason and clears the earlier request id and requested flag on the held
            // account before handing it on.
            _accountModel.VerifyRequestReason = VerifyRequestReason.ForgotPassword;
            _accountModel.RequestId = null;
            _accountModel.VerificationRequested = default;

            return NavigationService.NavigateToViewModelAsync<VerifyPhoneNumberPageViewModel>(new NavigationParameters
            {
                { nameof(AccountModel), _accountModel }
            });
        }
    }
}
