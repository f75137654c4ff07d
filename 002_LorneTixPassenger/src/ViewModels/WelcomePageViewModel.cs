/*
 * Entry screen of sign-up: the user picks a country calling code and types a phone number, which
 * is checked with PhoneNumberUtil and must be a mobile-capable number. On Proceed it either reuses
 * a verification request already stored on the page's own AccountModel or asks IAccountService to
 * check the number and start registration. It then routes to phone verification when a request id
 * exists, or to the welcome-back page when none is returned. Navigation parameters named country
 * and reset change the selected country and clear state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using static LorneTix.Passenger.Services.CountryPhoneCodes;
using LorneTix.Passenger.ViewModels.Base;
using Rensaria.Services;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Exceptions;
using Rensaria.Services.Internals;
using Matcha.Validation;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using PhoneNumbers;
using Xamarin.Forms;

namespace LorneTix.Passenger.ViewModels
{
    public class WelcomePageViewModel : ViewModelBase
    {
        /// <summary>
        /// Created once in the constructor and reused across proceeds, which lets ProceedAsync
        /// detect a repeated request for the same number.
        /// </summary>
        private readonly AccountModel _accountModel;

        /// <summary>
        /// The first Value access also parses a short sample for region GR and discards any
        /// exception; InitializePhoneNumbers reads Value inside Task.Run, so that work usually
        /// happens on a background thread before validation needs it.
        /// </summary>
        private readonly Lazy<PhoneNumberUtil> _phoneNumberUtils =
            new Lazy<PhoneNumberUtil>(() =>
            {
                var phoneNumberUtil = PhoneNumberUtil.GetInstance();
                try
                {
                    phoneNumberUtil.Parse("69", "GR");
                }
                catch (Exception )
                {
                }

                return phoneNumberUtil;
            }
        );

        private string _phoneNumber = string.Empty;
        private Info _selectedCountry;
        private readonly IAccountService _accountService;

        public string PhoneNumber
        {
            get => _phoneNumber;
            set => SetProperty(ref _phoneNumber, value);
        }

        public Info SelectedCountry
        {
            get => _selectedCountry;
            set
            {
                // Number validity depends on the region, so raising PhoneNumber makes validation
                // and the ProceedCommand observer re-check the same text against the new country.
                SetProperty(ref _selectedCountry, value,
                            () => { RaisePropertyChanged(nameof(PhoneNumber)); });
            }
        }


        /// <summary>
        /// Telephone keyboard unless UseTelephoneKeyboard is stored as false, with true used when
        /// the setting is absent; a null SettingsService also gives the default keyboard.
        /// </summary>
        public Keyboard Keyboard =>
            SettingsService == null || !SettingsService.GetValueOrDefault("UseTelephoneKeyboard", true)
                ? Keyboard.Default
                : Keyboard.Telephone;

        public DelegateCommand ProceedCommand { get; }

        public DelegateCommand InitializePhoneNumbersCommand { get; }
         
        public DelegateCommand SelectCountryCodeCommand { get; }
         
        public DelegateCommand<Entry> ClearPhoneNumberCommand { get; }

        public PhoneNumberCustomRule PhoneNumberCustomRule { get; }

        public ValidationService<WelcomePageViewModel> ValidationService { get; }

        public WelcomePageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ISettingsService settingsService, IAccountService accountService
        ) : base(navigationService, pageDialogService, settingsService)
        {
            _accountModel = new AccountModel();

            ProceedCommand = new DelegateCommand(async () => await SafeExecuteAsync(ProceedAsync), CanProceed).ObservesProperty(() => IsBusy)
                                                                              .ObservesProperty(() => PhoneNumber)
                                                                              .ObservesProperty(() => SelectedCountry);

            // Execute does not await the async lambda, so OnNavigatedTo continues before
            // initialization finishes.
            InitializePhoneNumbersCommand = new DelegateCommand(async () => await InitializePhoneNumbers()
            );

            ValidationService = new ValidationService<WelcomePageViewModel>(this, false);
             
            SelectCountryCodeCommand = new DelegateCommand(() =>
            {
                NavigationService.NavigateAsync("SelectCountryPhoneCode");
            });
             
            ClearPhoneNumberCommand = new DelegateCommand<Entry>(t =>
            {
                // Clears the given Entry directly and puts focus back on it.
                t.Text = string.Empty;
                t.Focus();
            });

            //Matcha UI
            PhoneNumberCustomRule = ValidationService.Add<PhoneNumberCustomRule>(e =>
                new PhoneNumberCustomRule(IsValidPhoneNumber, nameof(PhoneNumber))); 
            _accountService = accountService;
        }

        public override void OnNavigatedTo(INavigationParameters  parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only a fresh navigation selects the default country; returning to the page keeps the
            // current selection.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                InitializePhoneNumbersCommand.Execute();
            }
            
            if (parameters.ContainsKey("country"))
            {
                var country = parameters["country"] as Services.CountryPhoneCodes.Info;
                if (country != null)
                {
                    SelectedCountry = country;
                }
            }

            // reset clears the number, reselects GR and resets the model, so the next proceed
            // cannot reuse an earlier verification request.
            if (parameters.ContainsKey("reset"))
            {
                PhoneNumber = null;
                SelectedCountry = Services.CountryPhoneCodes.Codes.Single(x => x.IsoCode == "GR");

                _accountModel.Reset();
            }
        }

        private bool CanProceed()
        {
            // Besides a valid number, ValidationService.HasChanges must also be true.
            return !IsBusy && IsValidPhoneNumber(PhoneNumber) && ValidationService.HasChanges;
        }

        private bool IsValidPhoneNumber(string numberToCheck)
        {
            if (string.IsNullOrEmpty(numberToCheck))
                return false;

            // The environment prefix is stripped before parsing: if Environment has 3 characters,
            // the first 4 characters are dropped, which is the prefix plus one separator
            // character.
            var environment = ApiServices.ExtractEnvironmentAndValue(numberToCheck).Environment;

            // Remove environment
            if (!string.IsNullOrEmpty(environment))
                numberToCheck = numberToCheck.Substring(environment.Length + 1);

            try
            {
                // With no country selected the iso code is null, so parsing needs a number in
                // international + form; anything that fails makes the check false.
                return IsValidNumber(SelectedCountry?.IsoCode, numberToCheck);
            }
            catch
            {
                return false;
            }
        }

        private bool IsValidNumber(string isoCode, string numberToCheck)
        {
            try
            {
                var number = _phoneNumberUtils.Value.Parse(numberToCheck, isoCode);

                var phoneNumberType =
                    _phoneNumberUtils.Value.GetNumberType(number);

                var isPossibleNumber =
                    _phoneNumberUtils.Value.IsPossibleNumber(number);

                var isValidNumber =
                    _phoneNumberUtils.Value.IsValidNumber(number);

                // All three must hold, so a valid FIXED_LINE number or a possible but invalid one
                // is rejected.
                return
                    isPossibleNumber && isValidNumber &&
                    (phoneNumberType == PhoneNumberType.MOBILE ||
                     phoneNumberType == PhoneNumberType.FIXED_LINE_OR_MOBILE);
            }
            catch
            {
                return false;
            }
        }

        private async Task ProceedAsync()
        {
            // E.g. PhoneCode 30 gives +30, the form compared with the stored CountryCode.
            var countryCallingCode = $"+{SelectedCountry.PhoneCode}";
            var environmentAndValue = ApiServices.ExtractEnvironmentAndValue(PhoneNumber);

            // Reuse the pending request only if all of these hold: the country and number match
            // what was last sent, a request id exists, and CanSendCode returns false for the
            // current time and MinSendCodeDelay. Any mismatch, or CanSendCode returning true,
            // requests a new code.
            var legitCode = string.CompareOrdinal(countryCallingCode,     _accountModel.CountryCode) == 0
                            && string.CompareOrdinal(environmentAndValue.Value, _accountModel.PhoneNumber) == 0
                            && !string.IsNullOrWhiteSpace(_accountModel.RequestId)
                            && !_accountModel.CanSendCode(DateTimeOffset.UtcNow, AccountModel.MinSendCodeDelay);
            
            if (!legitCode)
            {
                try
                {
                    // The full PhoneNumber, environment prefix included, is sent; the model then
                    // stores the country code, number and request id that the service returns.
                    var result = await _accountService.CheckAndInitiateRegistration(countryCallingCode, PhoneNumber);

                    _accountModel.Environment = environmentAndValue.Environment;

                    _accountModel.CountryCode = result.CountryCode;
                    _accountModel.PhoneNumber = result.PhoneNumber;
                    _accountModel.RequestId = result.ConfirmationRequestId;
                    // Reason and request time are recorded only when a request id came back.
                    if (!string.IsNullOrWhiteSpace(_accountModel.RequestId))
                    {
                        _accountModel.VerifyRequestReason = VerifyRequestReason.Registration;
                        _accountModel.VerificationRequested = DateTimeOffset.UtcNow;
                    }
                }
                catch (BusinessException bex) when (string.CompareOrdinal(bex.StatusCode, "NEXMO_10") == 0)
                {
                    // Reached only for the BusinessException whose StatusCode matches that exact
                    // code; other exceptions leave ProceedAsync uncaught.
                    await PageDialogService.DisplayAlertAsync("Info", "Please try again in 5 minutes.", "Ok");
                    return;
                }
            }

            // No request id means no code to verify, so the user goes to the welcome-back page
            // instead of verification.
            if (string.IsNullOrWhiteSpace(_accountModel.RequestId))
                await NavigationService.NavigateToViewModelAsync<WelcomeBackPageViewModel>(new NavigationParameters
                                                                                           {
                                                                                               {
                                                                                                   nameof(AccountModel)
                                                                                                  , _accountModel
                                                                                               }
                                                                                           });
            else
                await NavigationService.NavigateToViewModelAsync<VerifyPhoneNumberPageViewModel>(new NavigationParameters
                                                                                                 {
                                                                                                     {
                                                                                                         nameof(AccountModel)
                                                                                                        , _accountModel
                                                                                                     }
                                                                                                 });
        }


        private Task InitializePhoneNumbers()
        {
            return Task.Run(() =>
            {
                try
                {
                    // IsBusy is set from the Task.Run thread, and the finally clears it even when
                    // the lookup fails.
                    IsBusy = true;

                    // Forces the Lazy initializer, including its sample parse, to run on this
                    // background thread.
                    var phoneNumberUtils = _phoneNumberUtils.Value;
                    // Single throws when no entry, or more than one entry, has IsoCode GR; the
                    // catch hands that to TrackError and leaves SelectedCountry unchanged.
                    SelectedCountry = Services.CountryPhoneCodes.Codes.Single(x => x.IsoCode == "GR");
                }
                catch (Exception e)
                {
                    TrackError(e);
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }
    }
}
