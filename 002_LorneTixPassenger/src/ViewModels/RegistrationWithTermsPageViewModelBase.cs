/*
 * Base view model for the registration pages that carry terms links: it sets up commands that open
 * the terms and privacy pages in the device browser and provides the shared final registration
 * step. Subclasses must assign AccountModel before calling ClientRegistrationEnd, which completes
 * registration, logs in, clears the stored account details, and navigates to the page chosen by
 * the client's status.
 */
using System.Threading.Tasks;
using Rensaria.Services.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using Xamarin.Essentials;
using Rensaria.Services.Internals;

namespace LorneTix.Passenger.ViewModels
{
    public abstract class RegistrationWithTermsPageViewModelBase : ViewModelBase
    {
        #region Constructors

        private readonly IFacebookEventService _facebookEventService;
        /// <summary>
        /// Holds the credentials and identity entered during registration; ClientRegistrationEnd
        /// reads it and then clears it, so a null value causes a NullReferenceException there.
        /// </summary>
        protected AccountModel AccountModel;
        private readonly IAccountService _accountService;
        private readonly PassengerService _passengerService;
        private readonly IAuthenticationService _authenticationService;

        protected RegistrationWithTermsPageViewModelBase(
			INavigationService navigationService,
            IPageDialogService pageDialogService,
            ISettingsService settingsService,
            PassengerService passengerService, IAuthenticationService authenticationService,
            IAccountService accountService, IFacebookEventService facebookEventService)
            : base(navigationService, pageDialogService, settingsService)
        {
            _passengerService = passengerService;
            _authenticationService = authenticationService;
            _accountService = accountService;
            _facebookEventService = facebookEventService;

            OpenTermsAndConditionsCommand =
                new DelegateCommand(async () =>
                    await SafeExecute(OpenTermsAndConditions));

            OpenPrivacyPolicyCommand =
                new DelegateCommand(async () =>
                    await SafeExecute(OpenPrivacyPolicy));
        }

        /// <summary>
        /// The order matters: the identifier and password are read for login before the account
        /// fields are nulled, so clearing first would log in with null credentials.
        /// </summary>
        protected async Task ClientRegistrationEnd(ClientRegistrationBindingModel model, string returnPath)
        {
            await _accountService.ClientRegistrationEnd(model);

            var username = AccountModel.GetIdentifier();
            await _authenticationService.Login(username, AccountModel.Password);

            AccountModel.Email = null;
            AccountModel.Password = null;
            AccountModel.Name = null;
            AccountModel.Surname = null;
            AccountModel.RequestId = null;
            AccountModel.Code = null;

            // Overwrites the persisted entry under the "AccountModel" key, so no saved copy of the
            // wiped details is left in settings.
            SettingsService.AddOrUpdateValue(nameof(AccountModel), string.Empty);

            var navigationData = await _passengerService.GetNavigationByClientStatus();
            // An error result stops the flow by rethrowing its exception, so no
            // completed-registration event is logged and no navigation happens.
            if (navigationData.Type == NavigationDataType.Error)
            {
                throw navigationData.Exception;
            }

            _facebookEventService.LogCompletedRegistration();

            // The target page and its parameters come from the client-status lookup, not from
            // returnPath.
            await NavigationService.SafeNavigateAsync(navigationData.Uri, navigationData.Parameters);
        }

        #endregion

        #region Properties

        public DelegateCommand OpenTermsAndConditionsCommand { get; }
        public DelegateCommand OpenPrivacyPolicyCommand { get; }

        #endregion

        #region Methods

        private void OpenPrivacyPolicy()
        {
            Browser.OpenAsync("https://www.lornetix.com/privacy");
        }

        private void OpenTermsAndConditions()
        {
            Browser.OpenAsync("https://www.lornetix.com/terms");
        }

        #endregion
    }
}
