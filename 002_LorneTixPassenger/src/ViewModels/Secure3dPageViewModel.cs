/*
 * Hosts the 3-D Secure step of a payment in a web view. OnNavigatedTo takes the
 * ClientRatingViewModel that was passed in and exposes its ReturnUrl as Url for the view to load.
 * NavigatingCommand watches each address the web view moves to. When an address begins with the
 * app's own site prefix, the command cancels that load, closes every open popup and moves to the
 * payment-failed page, passing the same model and a use mode.
 */
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using LorneTix.Passenger.Interfaces;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;

namespace LorneTix.Passenger.ViewModels
{
    public class Secure3dPageViewModel : ViewModelBase, INotificationProcessor
    {
        private Command<WebNavigatingEventArgs> _navigatingCommand;
        private ClientRatingViewModel _clientRatingViewModel;
        private readonly IClientService _clientService;
        private string _url;

        public Secure3dPageViewModel(INavigationService navigationService,
            IPageDialogService pageDialogService,
            ISettingsService settingsService, IClientService clientService)
            : base(navigationService, pageDialogService, settingsService)
        {
            _clientService = clientService;
        }
        public ClientRatingViewModel Model
        {
            get => _clientRatingViewModel;
            set => SetProperty(ref _clientRatingViewModel, value);
        }

        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        /// <summary>
        /// The command is created on first access and reused after that. Every other address is
        /// allowed to load, because the test is a case-sensitive prefix match on the full URL.
        /// </summary>
        public Command<WebNavigatingEventArgs> NavigatingCommand => _navigatingCommand ??= new Command<WebNavigatingEventArgs>(
                param =>
                {
                    if (param.Url.StartsWith("https://lornetix.com"))
                    {
                        param.Cancel = true;
                        // The load is cancelled synchronously inside the navigating event.
                        // Clearing the popups and changing pages are posted to the main thread
                        // because they touch the UI.
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await PopupNavigation.Instance.SafePopAllAsync();
                            await NavigationService.SafeNavigateAsync(NavigationHelper.PageOfViewModel<PaymentFailedPageViewModel>(), new NavigationParameters {{"ClientRatingViewModel", Model}, { "useMode", "ProceedWithPayment"}});
                        });
                    }
                },
                param => true);

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            Model = parameters.GetValue<ClientRatingViewModel>(nameof(ClientRatingViewModel));

            if (Model == null || string.IsNullOrEmpty(Model.ReturnUrl))
            {
                throw new ArgumentNullException(nameof(ClientRatingViewModel));
            }

            Url = Model.ReturnUrl;
            // SetProperty notifies only when the value differs, so this extra notification makes a
            // bound view react even when the same address is set again.
            RaisePropertyChanged(nameof(Url));
        }
    }
}
