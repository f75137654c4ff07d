/*
 * Collects the extra personal details a registration may require (sex, age, departure date and
 * passport or ID number) plus acceptance of the terms. Which details are asked comes from the app
 * configuration received on forward navigation, together with the account data gathered earlier.
 * The proceed command is enabled only while every asked detail is valid and the terms are
 * accepted. Running it checks the same conditions again with warning popups, then builds the
 * registration request from the account and these details. It passes that request to the base
 * class with a path to the welcome-back page.
 */
using System;
using Rensaria.Services.Abstractions;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.Views.Popups;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Matcha.Validation;
using System.Threading.Tasks;

namespace LorneTix.Passenger.ViewModels
{
    public class RegistrationPersonalDataPageViewModel : RegistrationWithTermsPageViewModelBase
    {
        private bool _isAccepted;
        private string _identification;

        /// <summary>
        /// Every detail is asked until the configuration arrives in OnNavigatedTo.
        /// </summary>
        private bool _askPassportAtRegistration = true;
        private bool _askSexAtRegistration = true;
        private bool _askAgeAtRegistration = true;
        private bool _askDepartureDateAtRegistration = true;

        private string _sex;
        private int? _age;
        private string _ageStr;
        /// <summary>
        /// The value starts at today's date with a late time of day, so it is later than midnight
        /// today.
        /// </summary>
        private DateTime _departureDate = DateTime.Today.Add(new TimeSpan(23,50,50));
        public string Sex { get => _sex; set => SetProperty(ref _sex, value); }
        public int? Age { get => _age; set => SetProperty(ref _age, value); }
        /// <summary>
        /// This is the text entry for age. Leading zeros are stripped and the rest is parsed into
        /// Age: "007" becomes 7, while "000" becomes empty and, like non-numeric text, leaves Age
        /// null.
        /// </summary>
        public string AgeStr
        {
            get => _ageStr;
            set
            {
                value = value.TrimStart(new[]{'0'});

                // Age is updated only when the trimmed text actually changed.
                if (SetProperty(ref _ageStr, value))
                {
                    if (int.TryParse(_ageStr, out var ageValue))
                        Age = ageValue;
                    else
                        Age = null;
                }
            }
        }
        /// <summary>
        /// Adds 23:59:59 to the value being set, so a date chosen at midnight today becomes the end
        /// of today, which passes the later-than-today checks.
        /// </summary>
        public DateTime DepartureDate { get => _departureDate; set => SetProperty(ref _departureDate, value.Add(new TimeSpan(23,59,59))); }
        public bool AskPassportAtRegistration { get => _askPassportAtRegistration; set => SetProperty(ref _askPassportAtRegistration, value); }
        public bool AskSexAtRegistration { get => _askSexAtRegistration; set => SetProperty(ref _askSexAtRegistration, value); }
        public bool AskAgeAtRegistration { get => _askAgeAtRegistration; set => SetProperty(ref _askAgeAtRegistration, value); }
        public bool AskDepartureDateAtRegistration { get => _askDepartureDateAtRegistration; set => SetProperty(ref _askDepartureDateAtRegistration, value); }

        public bool IsAccepted { get => _isAccepted; set => SetProperty(ref _isAccepted, value); }
        public string Identification { get => _identification; set => SetProperty(ref _identification, value); }

        public DelegateCommand ProceedCommand { get; }

        public ValidationService<RegistrationPersonalDataPageViewModel> ValidationService { get; }

        public MinMaxNullableRule AgeMinMaxRule { get; }
        public FutureDateRule FutureDepartureDateRule { get; }
        public IsNotNullOrEmptyRule PassportNotNullRule { get; }

        public RegistrationPersonalDataPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ISettingsService settingsService, PassengerService passengerService, IAuthenticationService authenticationService, IAccountService accountService, IFacebookEventService facebookEventService)
            : base(navigationService, pageDialogService, settingsService, passengerService, authenticationService, accountService, facebookEventService)
        {
            // Each observed property re-evaluates CanProceed when it changes; AgeStr reaches it
            // through Age.
            ProceedCommand = new DelegateCommand(async () => await SafeExecuteAsync(ProceedAsync), CanProceed)
                .ObservesProperty(() => IsBusy)
                .ObservesProperty(() => Sex)
                .ObservesProperty(() => Age)
                .ObservesProperty(() => DepartureDate)
                .ObservesProperty(() => Identification)
                .ObservesProperty(() => IsAccepted);

            // Rules are registered by property name, and the age range here matches the 16 to 99
            // bounds in IsAgeValid.
            ValidationService = new ValidationService<RegistrationPersonalDataPageViewModel>(this, true);
            AgeMinMaxRule = ValidationService.Add<MinMaxNullableRule>(e => new MinMaxNullableRule(nameof(Age), 16, 99));
            FutureDepartureDateRule = ValidationService.Add<FutureDateRule>(e => new FutureDateRule(nameof(DepartureDate)));
            PassportNotNullRule = ValidationService.Add<IsNotNullOrEmptyRule>(e => new IsNotNullOrEmptyRule(nameof(Identification)));

            IsAccepted = false;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Returning from a later page keeps the entered details and skips reading the
            // parameters again.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
                return;

            // Both the account data and the unauthorized app configuration are required; a missing
            // one throws.
            AccountModel = parameters.GetValue<Models.AccountModel>("AccountModel") ?? throw new ArgumentNullException("AccountModel");

            var appConfiguration = parameters.GetValue<Rensaria.Services.Internals.AppConfigurationModelUnAuthorized>("AppConfigurationModelUnAuthorized") ?? throw new ArgumentNullException("AppConfigurationModelUnAuthorized");
            AskSexAtRegistration = appConfiguration.AskSexAtRegistration;
            AskAgeAtRegistration = appConfiguration.AskAgeAtRegistration;
            AskDepartureDateAtRegistration = appConfiguration.AskDepartureDateAtRegistration;
            // The passport flag is read from the configuration's AskPassportId.
            AskPassportAtRegistration = appConfiguration.AskPassportId;
        }

        /// <summary>
        /// Accepts any age when age is not asked. Otherwise it requires a value from 16 to 99
        /// inclusive, so 15, 100 and null all fail.
        /// </summary>
        private bool IsAgeValid()
        {
            if (!AskAgeAtRegistration)
                return true;

            if (Age == null)
                return false;

            if (Age < 16 || Age > 99)
                return false;

            return true;
        }

        private bool CanProceed()
        {
            // Each clause passes when its detail is not asked. The departure date must be after
            // midnight today, and a busy page disables the command.
            return (!AskSexAtRegistration || !string.IsNullOrWhiteSpace(Sex)) &&
                   (!AskAgeAtRegistration || IsAgeValid()) &&
                   (!AskDepartureDateAtRegistration || DepartureDate > DateTime.Today) &&
                   (!AskPassportAtRegistration || !string.IsNullOrWhiteSpace(Identification)) &&
                   IsAccepted &&
                   !IsBusy;
        }

        private async Task ProceedAsync()
        {
            // The checks run in the order sex, age, date, passport, terms, and only the first
            // failure is shown before returning.
            if (AskSexAtRegistration && string.IsNullOrWhiteSpace(Sex))
            {
                await DialogPopup.ShowWarning("Sex", "Please select your sex.", "Ok", null);
                return;
            }

            if (AskAgeAtRegistration && !IsAgeValid())
            {
                await DialogPopup.ShowWarning("Age", "Please enter a valid age between 16 and 99 years old", "Ok", null);
                return;
            }

            if (AskDepartureDateAtRegistration && DepartureDate <= DateTime.Today)
            {
                await DialogPopup.ShowWarning("Date", "Your departure date cannot be earlier than today", "Ok", null);
                return;
            }

            if (AskPassportAtRegistration && string.IsNullOrWhiteSpace(Identification))
            {
                await DialogPopup.ShowWarning("Passport/ID", "Please fill your Passport/ID number.", "Ok", null);
                return;
            }

            if (!IsAccepted)
            {
                await DialogPopup.ShowWarning("Terms", "You have not accepted the terms and conditions", "Ok", null);
                return;
            }

            // Sex falls back to "Unknown" when it is not asked, while age, departure date and ID
            // are sent as they stand. The confirmation password is the same stored password.
            var registration = new Rensaria.Services.Internals.ClientRegistrationBindingModel
            {
                CountryCode = AccountModel.CountryCode,
                PhoneNumber = AccountModel.PhoneNumber,
                ConfirmationRequestId = AccountModel.RequestId,
                ConfirmationCode = AccountModel.Code,
                Email = AccountModel.Email,
                Password = AccountModel.Password,
                ConfirmPassword = AccountModel.Password,
                FirstName = AccountModel.Name,
                LastName = AccountModel.Surname,
                Sex = AskSexAtRegistration ? Sex : "Unknown",
                Age = Age,
                DepartureDate = DepartureDate,
                PassportId = Identification
            };

            // In Prism's relative navigation, the five "../" steps go back five pages before
            // opening the welcome-back page.
            var endPath = "../../../../../" + NavigationHelper.PageOfViewModel<WelcomeBackPageViewModel>();
            await ClientRegistrationEnd(registration, endPath);
        }
    }
}
