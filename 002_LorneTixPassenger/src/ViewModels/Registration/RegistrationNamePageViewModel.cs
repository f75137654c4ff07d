/*
 * Collects first and last name, then does one of two things depending on the unauthorized app
 * configuration from IHelperService. As a middle step it forwards the AccountModel to the
 * personal-data page. As the final step it builds the registration request from every field
 * gathered on earlier pages and completes registration. On forward navigation OnNavigatedTo loads
 * the model and fires _checkIfIsFinalStepCommand, which fetches the configuration and sets
 * IsFinalStep. CanProceed and ProceedAsync both branch on that flag, and terms acceptance is
 * demanded only on the final step.
 */
using System.Threading.Tasks;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.Views.Popups;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Internals;
using Matcha.Validation;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace LorneTix.Passenger.ViewModels.Registration
{
    public class RegistrationNamePageViewModel : RegistrationWithTermsPageViewModelBase
    {
        private string _name;
        private string _surname;
        private bool   _isAccepted;
        private bool   _isFinalStep;

        private readonly IHelperService _helperService;
        
        /// <summary>
        /// Filled by CheckIfIsFinalStepAsync and forwarded unchanged to the personal-data page on
        /// the middle-step path.
        /// </summary>
        private AppConfigurationModelUnAuthorized _appConfig;


        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }


        public string Surname
        {
            get => _surname;
            set => SetProperty(ref _surname, value);
        }


        /// <summary>
        /// Stays false until CheckIfIsFinalStepAsync finishes, so until then the page acts as a
        /// middle step and requires no terms acceptance.
        /// </summary>
        public bool IsFinalStep
        {
            get => _isFinalStep;
            set => SetProperty(ref _isFinalStep, value);
        }


        public bool IsAccepted
        {
            get => _isAccepted;
            set => SetProperty(ref _isAccepted, value);
        }


        /// <summary>
        /// Private and executed only from OnNavigatedTo; the command routes the configuration fetch
        /// through SafeExecuteAsync and is disabled while IsBusy is true.
        /// </summary>
        private readonly DelegateCommand _checkIfIsFinalStepCommand;

        public DelegateCommand<View> FocusCommand { get; }

        public DelegateCommand ProceedCommand { get; }

        public ValidationService<RegistrationNamePageViewModel> ValidationService { get; }

        public IsNotNullOrEmptyRule NameNotEmptyRule    { get; }
        public IsNotNullOrEmptyRule SurnameNotEmptyRule { get; }

        public RegistrationNamePageViewModel(INavigationService navigationService, IPageDialogService pageDialogService
                                            , ISettingsService              settingsService,           PassengerService passengerService
                                            , IAuthenticationService        authenticationService, IAccountService          accountService
                                            , IHelperService                helperService
                                            , IFacebookEventService facebookEventService
        ) 
            :
            base(navigationService, pageDialogService, settingsService, passengerService, authenticationService,
                 accountService, facebookEventService)
        {
            _helperService = helperService;

            FocusCommand = new DelegateCommand<View>(view => { view?.Focus(); });

            // Observing IsAccepted lets ticking the terms box re-enable Proceed on the final step.
            ProceedCommand = new DelegateCommand(async () => await SafeExecuteAsync(ProceedAsync), CanProceed)
                            .ObservesProperty(() => IsBusy)
                            .ObservesProperty(() => Surname).ObservesProperty(() => Name)
                            .ObservesProperty(() => IsAccepted);

            _checkIfIsFinalStepCommand = new DelegateCommand(async () => await SafeExecuteAsync(CheckIfIsFinalStepAsync)
                                                           , () => !IsBusy)
                                        .ObservesProperty(() => IsBusy);
            //Matcha
            ValidationService = new ValidationService<RegistrationNamePageViewModel>(this, true);

            NameNotEmptyRule = ValidationService.Add<IsNotNullOrEmptyRule>(e => new IsNotNullOrEmptyRule(nameof(Name)));
            NameNotEmptyRule.ValidationMessage = "Name cannot be empty";

            SurnameNotEmptyRule =
                ValidationService.Add<IsNotNullOrEmptyRule>(e => new IsNotNullOrEmptyRule(nameof(Surname)));
            SurnameNotEmptyRule.ValidationMessage = "Surname cannot be empty";

            // Start with terms unaccepted and the page treated as a middle step.
            IsAccepted   = false;
            IsFinalStep = false;
        }


        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Back navigation skips both the model load and the configuration fetch, leaving the
            // values from the earlier forward visit.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                return;
            }

            AccountModel = parameters.GetValue<Models.AccountModel>("AccountModel");
            if (AccountModel == null)
            {
                throw new System.ArgumentNullException("AccountModel");
            }

            _checkIfIsFinalStepCommand.Execute();
        }

        /// <summary>
        /// Name and Surname must be non-empty; the last clause requires IsAccepted only when
        /// IsFinalStep is true, e.g. IsFinalStep false with IsAccepted false still returns true.
        /// </summary>
        private bool CanProceed()
        {
            return
                !IsBusy                &&
                NameNotEmptyRule.Check(Name)    &&
                SurnameNotEmptyRule.Check(Surname) &&
                (!IsFinalStep || IsAccepted);
        }

        private async Task ProceedAsync()
        {
            if (string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(Surname))
            {
                await DialogPopup.ShowWarning("Name", "Name and Surname cannot be empty");
                return;
            }

            AccountModel.Name    = Name;
            AccountModel.Surname = Surname;


            // Middle step: passes the model plus the fetched configuration onward, and
            // registration happens on a later page.
            if (!IsFinalStep)
            {
                await NavigationService.NavigateToViewModelAsync<RegistrationPersonalDataPageViewModel>(
                     new NavigationParameters
                     {
                         {nameof(AccountModel), AccountModel},
                         {nameof(AppConfigurationModelUnAuthorized), _appConfig}
                     });
            }
            else
            {
                if (!IsAccepted)
                {
                    await PageDialogService.DisplayAlertAsync("Terms",
                                                                              "You have not accepted the terms and conditions",
                                                                              "Ok");
                    return;
                }

                // Password fills both Password and ConfirmPassword because the password page
                // already required both entries to match ordinally; RequestId and Code are
                // whatever earlier steps stored on the model.
                var regModel = new ClientRegistrationBindingModel
                {
                    CountryCode        = AccountModel.CountryCode,
                    PhoneNumber        = AccountModel.PhoneNumber,
                    ConfirmationRequestId     = AccountModel.RequestId,
                    ConfirmationCode     = AccountModel.Code,
                    Email           = AccountModel.Email,
                    Password        = AccountModel.Password,
                    ConfirmPassword = AccountModel.Password,
                    FirstName       = AccountModel.Name,
                    LastName        = AccountModel.Surname,
                };

                // In the Prism relative URI each ../ removes one page from the stack, so four
                // pages are popped before the WelcomeBack page is pushed; ClientRegistrationEnd
                // receives this as the destination.
                await ClientRegistrationEnd(regModel, $"../../../../{NavigationHelper.PageOfViewModel<WelcomeBackPageViewModel>()}");
            }
        }

        private async Task CheckIfIsFinalStepAsync()
        {
            _appConfig = await _helperService.GetAppConfigurationUnAuthorized();
            
            // Final step only when the configuration asks for none of age, departure date,
            // passport id or sex; e.g. if AskPassportId alone is true, IsFinalStep is false and
            // Proceed goes to the personal-data page.
            IsFinalStep = !_appConfig.AskAgeAtRegistration
                        && !_appConfig.AskDepartureDateAtRegistration
                        && !_appConfig.AskPassportId
                        && !_appConfig.AskSexAtRegistration;
        }
         
    }
}
