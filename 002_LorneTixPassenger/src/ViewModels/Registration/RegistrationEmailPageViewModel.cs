/*
 * Collects the registrant's email as one step of the registration sequence. It receives an
 * AccountModel through navigation and enables Proceed only while CustomEmailRule accepts Email and
 * nothing is busy. On Proceed it writes Email onto that model and hands the model to the password
 * page. OnNavigatedTo must supply the model before ProceedAsync runs, since ProceedAsync
 * dereferences it.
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

namespace LorneTix.Passenger.ViewModels.Registration
{
    public class RegistrationEmailPageViewModel : ViewModelBase
    {
        private string _email;
        /// <summary>
        /// Set on forward navigation and kept on Back navigation, so returning from the password
        /// page keeps the model already filled in.
        /// </summary>
        private AccountModel _accountModel;

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }


        public DelegateCommand ProceedCommand { get; }

        public RegistrationEmailPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService
                                            , ISettingsService        settingsService) : base(navigationService,
             pageDialogService, settingsService)
        {
            // ObservesProperty re-queries CanProceed whenever IsBusy or Email raises
            // PropertyChanged, so the button state follows each keystroke.
            ProceedCommand    = new DelegateCommand(async () => await SafeExecuteAsync(ProceedAsync), CanProceed)
               .ObservesProperty(() => IsBusy)
               .ObservesProperty(() => Email);

            //Matcha
            ValidationService = new ValidationService<RegistrationEmailPageViewModel>(this, true);
            EmailRule         = ValidationService.Add<CustomEmailRule>(e => new CustomEmailRule(nameof(Email)));
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Back navigation carries no model, so returning here keeps the current _accountModel
            // instead of failing the null check below.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                return;
            }

            _accountModel = parameters.GetValue<AccountModel>("AccountModel");
            if (_accountModel == null)
            {
                throw new ArgumentNullException("AccountModel");
            }
        }

        private bool CanProceed()
        {
            return !IsBusy && EmailRule.Check(Email);
        }

        private async Task ProceedAsync()
        {
            // Checks the whole validation service again when the command runs, a second gate on
            // top of CanProceed.
            if (!ValidationService.IsValid)
            {
                await DialogPopup.ShowWarning("Email", "Please enter a valid email to proceed", "OK");
                return;
            }

            // The model is passed on under the key nameof(AccountModel), the same key the password
            // page reads.
            _accountModel.Email = _email;

            await NavigationService.NavigateToViewModelAsync<RegistrationPasswordPageViewModel>(new NavigationParameters
            {
                { nameof(AccountModel), _accountModel }
            });
        }

        public ValidationService<RegistrationEmailPageViewModel> ValidationService { get; }
        public CustomEmailRule                                   EmailRule         { get; }
    }
}
