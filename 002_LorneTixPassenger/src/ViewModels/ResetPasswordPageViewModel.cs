/*
 * View model for the page where a user sets a new password after SMS verification. Navigation must
 * supply an AccountModel, which carries the phone number, request id and code. Two validation
 * rules (minimum length and confirmation match) drive whether SubmitCommand is enabled.
 * SubmitAsync checks both again with warning popups, stores the account's environment, sends the
 * reset request, and moves to the success page with the same account model.
 */
using System;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Internals;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using LorneTix.Passenger.Views.Popups;
using Matcha.Validation;

namespace LorneTix.Passenger.ViewModels
{
    public class ResetPasswordPageViewModel : ViewModelBase
    {

        #region Fields

        private string _password;
        private string _passwordConfirm;
        private bool _showPassword = false;
        private bool _showPasswordConfirm = false;
        private AccountModel _accountModel;
        private string _showHidePasswordImage = "eye_reveal";
        private string _showHidePasswordConfirmImage = "eye_reveal";
        private readonly IAccountService _accountService;

        #endregion

        #region Constructors

        public ResetPasswordPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ISettingsService settingsService,
            IAccountService accountService)
            : base(navigationService, pageDialogService, settingsService)
        {
            _accountService = accountService;

            // Prism re-evaluates CanProceed whenever IsBusy, Password or PasswordConfirm raises a
            // change, so the button enables and disables as the user types.
            SubmitCommand = new DelegateCommand(async () => await SafeExecuteAsync(SubmitAsync), CanProceed)
                .ObservesProperty(() => IsBusy)
                .ObservesProperty(() => Password)
                .ObservesProperty(() => PasswordConfirm);

            FocusCommand = new DelegateCommand<View>(view => view?.Focus());

            TogglePasswordVisibilityCommand = new DelegateCommand(() => ShowPassword = !ShowPassword);
            TogglePasswordConfirmVisibilityCommand = new DelegateCommand(() => ShowPasswordConfirm = !ShowPasswordConfirm);

            
            ValidationService = new ValidationService<ResetPasswordPageViewModel>(this, skipImmediateValidation: true);
            // Requires at least 6 characters, the same limit SubmitAsync checks again before
            // sending.
            MinLengthPasswordRule = ValidationService.Add<MinLengthRule>(e => new MinLengthRule(nameof(Password), 6));
            // The lambda reads Password at check time, so the rule always compares against the
            // current password rather than a captured copy.
            ConfirmPasswordRule = ValidationService.Add<ConfirmPasswordRule>(e => new ConfirmPasswordRule(nameof(PasswordConfirm), () => Password));
        }

        #endregion

        #region Overrides

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // A missing AccountModel parameter throws here, because SubmitAsync reads its phone
            // number, request id and code with no null checks.
            _accountModel = parameters.GetValue<AccountModel>(nameof(AccountModel));
            if (_accountModel == null)
            {
                throw new ArgumentNullException(nameof(AccountModel));
            }
        }

        #endregion

        #region Properties

        public DelegateCommand<View> FocusCommand { get; }
        public DelegateCommand SubmitCommand { get; }
        public DelegateCommand TogglePasswordVisibilityCommand { get; }
        public DelegateCommand TogglePasswordConfirmVisibilityCommand { get; }

        
        
        public ValidationService<ResetPasswordPageViewModel> ValidationService { get; }
        public string Password
        {
            get => _password;
            // The confirmation rule depends on Password, so it is re-checked here too. For
            // example, with confirm "abcdef", changing Password from "abcdef" to "abcdeg" marks it
            // invalid without the confirm field being touched.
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
            set => SetProperty(ref _showPassword, value, () =>
                {
                    // When the text is shown, the icon switches to "eye_hidden" so the button
                    // offers to hide it, and back to "eye_reveal" otherwise.
                    ShowHidePasswordImage = value ? "eye_hidden" : "eye_reveal";
                });
        }

        public bool ShowPasswordConfirm
        {
            get => _showPasswordConfirm;
            set => SetProperty(ref _showPasswordConfirm, value, 
                () =>
                {
                    ShowHidePasswordConfirmImage = value ? "eye_hidden" : "eye_reveal";
                });
        }

        public string ShowHidePasswordImage { get => _showHidePasswordImage; set => SetProperty(ref _showHidePasswordImage, value); }
        public string ShowHidePasswordConfirmImage { get => _showHidePasswordConfirmImage; set => SetProperty(ref _showHidePasswordConfirmImage, value); }

        public MinLengthRule MinLengthPasswordRule { get; }
        public ConfirmPasswordRule ConfirmPasswordRule { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Enabled only while idle and when both rules pass on the current values.
        /// </summary>
        private bool CanProceed() => !IsBusy && 
                                     MinLengthPasswordRule.Check(Password) && 
                                     ConfirmPasswordRule.Check(PasswordConfirm);

        private async Task SubmitAsync()
        {
            // Catches the case where SubmitAsync runs with a short password. For "abc", length 3 <
            // 6, so a warning shows and nothing is sent.
            if (string.IsNullOrEmpty(Password) || Password.Length < 6)
            {
                await DialogPopup.ShowWarning(
                    "Validation",
                    "Password cannot be less than 6 characters long",
                    "Ok");
                return;
            }
            // Any non-zero result means the two entries differ; the warning reuses the
            // confirmation rule's message.
            if (string.Compare(Password, PasswordConfirm) != 0)
            {
                await DialogPopup.ShowWarning(
                    "Password",
                    ConfirmPasswordRule.ValidationMessage,
                    "Ok");
                return;
            }

            // Stores the account's environment under the "Environment" key before the reset
            // request is made.
            SettingsService.AddOrUpdateValue(nameof(Environment), _accountModel.Environment);

            await _accountService.SmsResetPassword(new ResetPasswordBindingModel
            {
                EmailOrPhoneNumber = _accountModel.CountryCode + _accountModel.PhoneNumber,
                RequestId = _accountModel.RequestId,
                Password = Password,
                ConfirmPassword = PasswordConfirm,
                Code = _accountModel.Code,
            });

            // The same account model is passed on so the success page has the account details.
            await NavigationService.NavigateToViewModelAsync<ResetPasswordSuccessPageViewModel>(
                new NavigationParameters
                {
                    { nameof(AccountModel), _accountModel }
                });
        }
		
	    #endregion
    }
}
