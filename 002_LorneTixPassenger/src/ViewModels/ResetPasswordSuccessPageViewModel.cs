/*
 * Shows the screen that follows a password reset and carries the account on to the welcome-back
 * page. OnNavigatedTo stores the AccountModel that was passed in, and SubmitCommand forwards that
 * same object.
 */
using System;
using System.Threading.Tasks;
using Rensaria.Services.Abstractions;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
 
namespace LorneTix.Passenger.ViewModels
{
    public class ResetPasswordSuccessPageViewModel : ViewModelBase
    {
        private readonly IAccountService _accountService;

        private AccountModel _accountModel;

        public ResetPasswordSuccessPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ISettingsService settingsService, IAccountService accountService) : base(navigationService, pageDialogService, settingsService)
        {
            _accountService = accountService;

            SubmitCommand = new DelegateCommand(async () => await SafeExecuteAsync(SubmitAsync));
        }

        public DelegateCommand SubmitCommand { get; set; }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The page cannot work without the account, so a missing parameter throws here instead
            // of reaching SubmitAsync with a null model.
            _accountModel = parameters.GetValue<AccountModel>(nameof(AccountModel));
            if (_accountModel == null)
            {
                throw new ArgumentNullException(nameof(AccountModel));
            }
        }

        private async Task SubmitAsync()
        {
            // Uses the key nameof(AccountModel), the same key OnNavigatedTo reads, so the account
            // passes along under one name.
            await NavigationService.NavigateToWelcomeBackPageAsync(new NavigationParameters
            {
                {nameof(AccountModel), _accountModel}
            });
        }
    }
}
