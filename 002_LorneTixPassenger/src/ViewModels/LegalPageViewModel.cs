/*
 * Backs the legal page. The terms and privacy commands each open a fixed web page in the
 * platform's handler through Device.OpenUri. Each open runs inside SafeExecuteAsync, which
 * receives the Task-returning method. The account service passed in is stored in a field.
 */
using System;
using Rensaria.Services.Abstractions;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LorneTix.Passenger.ViewModels
{
    public class LegalPageViewModel : ViewModelBase
    {
        #region Fields

        private readonly IAccountService _accountService;

        #endregion

        #region Commands

        public DelegateCommand TermsCommand { get; }
        public DelegateCommand CopyrightCommand { get; }
        public DelegateCommand PrivacyCommand { get; }

        #endregion

        #region Constructors

        public LegalPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ISettingsService settingsService,
            IAccountService accountService
            )
            : base(navigationService, pageDialogService, settingsService)
        {
            _accountService = accountService;

            TermsCommand = new DelegateCommand(
                async () =>
                {
                    await SafeExecuteAsync(Terms);
                });

            PrivacyCommand = new DelegateCommand(
                async () =>
                {
                    await SafeExecuteAsync(Privacy);
                });
        }

        #endregion

        #region Methods

        /// <summary>
        /// Device.OpenUri hands the address to the platform, which opens it outside the app. The
        /// method does not wait for the page to load.
        /// </summary>
        private async Task Privacy()
        {
            Device.OpenUri(new Uri("https://www.rides.example/privacy"));
        }

        /// <summary>
        /// Works the same way as Privacy, but opens the terms page.
        /// </summary>
        private async Task Terms()
        {
            Device.OpenUri(new Uri("https://www.rides.example/terms"));
        }

        #endregion
    }
}
