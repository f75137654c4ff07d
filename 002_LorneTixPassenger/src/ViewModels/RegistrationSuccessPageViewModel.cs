/*
 * Confirms a finished registration. Forward navigation logs a completed-registration event and
 * stores the account and a return path, and the proceed command later navigates to that path
 * carrying the account.
 */
using Rensaria.Services.Abstractions;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using System;

namespace LorneTix.Passenger.ViewModels
{
    public class RegistrationSuccessPageViewModel : ViewModelBase
    {
        private readonly IFacebookEventService _facebookEventService;

        public DelegateCommand ProceedCommand { get; }
        private string _returnPath;
        private Models.AccountModel _accountModel;

        public RegistrationSuccessPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ISettingsService settingsService, IFacebookEventService facebookEventService) : base(navigationService, pageDialogService, settingsService)
        {
            _facebookEventService = facebookEventService;
            // The command is disabled while a previous run keeps the page busy.
            ProceedCommand = new DelegateCommand(async () => await SafeExecuteAsync(ProceedAsync), () => !IsBusy).ObservesProperty(() => IsBusy);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Back navigation skips the logging, so returning to this page does not record the
            // registration again.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
                return;

            _facebookEventService.LogCompletedRegistration();

            _accountModel = parameters.GetValue<Models.AccountModel>("AccountModel") ?? throw new ArgumentNullException("AccountModel");
            // The return path is required and must not be blank; a missing value throws before the
            // page can proceed.
            _returnPath = parameters.GetValue<string>("_returnPath");
            if (string.IsNullOrWhiteSpace(_returnPath))
                throw new ArgumentNullException(nameof(_returnPath));
        }

        /// <summary>
        /// Passes the stored account under the same "AccountModel" key it arrived with.
        /// </summary>
        private async Task ProceedAsync() => await NavigationService.NavigateAsync(_returnPath, new NavigationParameters { { "AccountModel", _accountModel } });
    }
}
