/*
 * Collects and confirms the registrant's password, stores it on the AccountModel received through
 * navigation, and passes that model to the name page. Two Matcha rules drive the Proceed button: a
 * minimum length of 6 on Password and a ConfirmPasswordRule on PasswordConfirm that reads Password
 * through a closure. Each entry has its own visibility toggle, and each toggle's state also picks
 * the eye icon name bound by the view.
 */
using System;
using System.Threading.Tasks;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using LorneTix.Passenger.Views.Popups;
using Rensaria.Services.Abstractions;
using Matcha.Validation;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace LorneTix.Passenger.ViewModels.Registration
{
    public class RegistrationPasswordPageViewModel : ViewModelBase
    {
        
        private string      _password;
        private bool        _showPassword;
        private AccountModel _accountModel;
        /// <summary>
        /// Icon name for the initial hidden state; ShowPassword's callback switches it between
        /// eye_reveal and eye_hidden.
        /// </summary>
        private string      _showHidePasswordImage = "eye_reveal";
        private string _passwordConfirm;
        private bool _showPasswordConfirm;
        private string _showHidePasswordConfirmImage = "eye_reveal";

        public string Password
        {
            get => _password;
            // The confirm rule compares against Password, so a change here must re-check the
            // confirmation already typed; e.g. both fields abcdef is valid, then editing Password
            // to abcdefg sets ConfirmPasswordRule.IsValid to false without touching
            // PasswordConfirm.
            set => SetProperty(ref _password, value, () =>
            {
                ConfirmPasswordRule.IsValid = ConfirmPasswordRule.Check(PasswordConfirm);
            });
        }

        public string PasswordConfirm
        {
            get => _passwordConfirm;
            set => SetProperty(ref _passwordConfirm, value);
        }
        
        public bool ShowPassword
        {
            get => _showPassword;
            // The callback runs only when the value actually changes; true shows the text and
            // swaps the icon to eye_hidden.
            set => SetProperty(ref _showPassword, value, () =>
            {
                ShowHidePasswordImage = value ? "eye_hidden" : "eye_reveal";
            });
        }

        public bool ShowPasswordConfirm
        {
            get => _showPasswordConfirm;
            set => SetProperty(ref _showPasswordConfirm, value, () =>
            {
                ShowHidePasswordConfirmImage = value ? "eye_hidden" : "eye_reveal";
            });
        }

        public string ShowHidePasswordImage
        {
            get => _showHidePasswordImage;
            set => SetProperty(ref _showHidePasswordImage, value);
        }

        public string ShowHidePasswordConfirmImage
        {
            get => _showHidePasswordConfirmImage;
            set => SetProperty(ref _showHidePasswordConfirmImage, value);
        }

        public DelegateCommand<View> FocusCommand { get; }

        public DelegateCommand ProceedCommand { get; }

        public DelegateCommand TogglePasswordVisibilityCommand { get; }
        
        public DelegateCommand TogglePasswordConfirmVisibilityCommand { get; }
        

        public MinLengthRule MinLengthPasswordRule { get; }

        public ConfirmPasswordRule ConfirmPasswordRule { get; }

        public ValidationService<RegistrationPasswordPageViewModel> ValidationService { get; }

        public RegistrationPasswordPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService
                                               , ISettingsService                      settingsService) : base(navigationService,
             pageDialogService, settingsService)
        {
            FocusCommand    = new DelegateCommand<View>(view => { view?.Focus(); });

            // Observing both fields re-evaluates CanProceed on every keystroke in either entry.
            ProceedCommand = new DelegateCommand(async () => await SafeExecuteAsync(ProceedAsync), CanProceed)
               .ObservesProperty(() => IsBusy)
               .ObservesProperty(() => Password)
                .ObservesProperty(() => PasswordConfirm);

            TogglePasswordVisibilityCommand = new DelegateCommand(() => { ShowPassword = !ShowPassword; });
            TogglePasswordConfirmVisibilityCommand = new DelegateCommand(() => { ShowPasswordConfirm = !ShowPasswordConfirm; });
       // Matcha UI
            ValidationService = new ValidationService<RegistrationPasswordPageViewModel>(this, true);
            
            MinLengthPasswordRule
                = ValidationService.Add<MinLengthRule>(e => new MinLengthRule(nameof(Password), 6));
            
           // The lambda reads Password each time the rule checks, not the value Password had at
           // construction.
           ConfirmPasswordRule = ValidationService.Add<ConfirmPasswordRule>(
                e => new ConfirmPasswordRule(nameof(PasswordConfirm), () => Password));
            
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Back navigation keeps the model from the earlier forward visit instead of failing
            // the null check.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                return;
            }

            _accountModel = parameters.GetValue<AccountModel>(nameof(AccountModel));
            if (_accountModel == null)
            {
                throw new System.ArgumentNullException(nameof(AccountModel));
            }
        }

        private bool CanProceed()
        {
            return !IsBusy               &&
                   MinLengthPasswordRule      .Check(Password) &&
                   ConfirmPasswordRule.Check(PasswordConfirm);
        }

        private async Task ProceedAsync()
        {
            // Repeats the length rule when the command runs: null, empty or e.g. a 5-character
            // password shows the warning and stops.
            if (string.IsNullOrEmpty(Password) || Password.Length < 6 )
            {
                await DialogPopup.ShowWarning("Password", "Password should be at least 6 characters long");
                return;
            }

            // Ordinal comparison is an exact, case-sensitive character match, so Secret and secret
            // count as different.
            if (string.CompareOrdinal(Password, PasswordConfirm) != 0)
            {
                await DialogPopup.ShowWarning("Password", ConfirmPasswordRule.ValidationMessage);
                return;
            }
            
            // Only the password is stored; the confirmation entry is not kept on the model.
            _accountModel.Password = Password;
            await NavigationService.NavigateToViewModelAsync<RegistrationNamePageViewModel>(new NavigationParameters
                                                                                           {
                                                                                               {
                                                                                                   nameof(AccountModel)
                                                                                                 , _accountModel
                                                                                               }
                                                                                           });
        }
    }
}
