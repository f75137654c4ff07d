/*
 * Drives the startup screen. On arrival it either handles a blocking push notification or shows
 * the page and runs RefreshAsync. RefreshAsync caches car-class images sized for the screen
 * density and sends unauthorized users to the welcome page. Otherwise it asks PassengerService
 * where the client's status should lead and navigates there once the page hides. Any failure is
 * shown in a dialog whose button closes the app. The page must already be set through IPageAware
 * before OnNavigatedTo, because Show and Hide are called on it.
 */
using Rensaria.Services.Abstractions;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using LorneTix.Passenger.Views;
using LorneTix.Passenger.Views.Popups;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace LorneTix.Passenger.ViewModels
{
    public class InitializePageViewModel : ViewModelBase, IPageAware
    {
        #region Fields

        private string _message;
        private bool _isRefreshing;

        private readonly IClientService _clientService;
        private readonly IDiskCache _diskCache;
        private readonly ICloseAppService _closeAppService;
        private readonly IVersionInfo _versionInfo;
        private readonly PassengerService _passengerService;
        private readonly IAuthenticationService _authenticationService;

        /// <summary>
        /// Used only from OnNavigatedTo, for notifications that PassengerService reports as
        /// blocking.
        /// </summary>
        private readonly DelegateCommand<IDictionary<string, object>> _processNotificationCommand;

        #endregion

        #region Properties

        Xamarin.Forms.Page IPageAware.Page { get; set; }
        /// <summary>
        /// The cast assumes the attached page is an InitializePage; any other page type throws
        /// InvalidCastException here.
        /// </summary>
        internal InitializePage Page
        {
            get => (InitializePage)((IPageAware)this).Page;
            set => ((IPageAware)this).Page = value;
        }

        public string Version
        {
            get => _versionInfo.SemanticVersion;
        }

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        #endregion

        #region Commands

        public DelegateCommand RefreshCommand { get; }

        #endregion

        #region Constructors

        public InitializePageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ISettingsService settingsService,
            PassengerService passengerService,
            IVersionInfo versionInfo,

            IAuthenticationService authenticationService,
            IClientService clientService,
            IDiskCache diskCache,
            ICloseAppService closeAppService)
            : base(navigationService, pageDialogService, settingsService)
        {
            _passengerService = passengerService;
            _versionInfo = versionInfo;
            _authenticationService = authenticationService;
            _clientService = clientService;
            _diskCache = diskCache;
            _closeAppService = closeAppService;

            RefreshCommand = new DelegateCommand(async () => await RefreshAsync());
            _processNotificationCommand = new DelegateCommand<IDictionary<string, object>>(
                async data => await ProcessNotificationAsync(data));
        }

        #endregion

        #region Overrides

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // A notification that is not blocking falls through to the normal startup below.
            if (parameters.ContainsKey("FirebasePushNotificationDataEventArgs"))
            {
                var data = parameters.GetValue<IDictionary<string, object>>("FirebasePushNotificationDataEventArgs");

                if (_passengerService.IsNotificationBlocking(data))
                {
                    // Returning here skips Page.Show and the refresh, so startup navigation does
                    // not run for a blocking notification.
                    _processNotificationCommand.Execute(data);

                    return;
                }
            }

            Page.Show();
            RefreshAsync();
        }

        #endregion

        #region Methods

        private async Task RefreshAsync()
        {
            try
            {
                IsRefreshing = true;
                Message = "Initializing ...";
                // One retry. If the second attempt fails, its exception reaches the outer catch
                // and ends in the close-app dialog.
                try
                {
                    await DownloadAssets();
                }
                catch
                {
                    //try 2nd time
                    await DownloadAssets();
                }

                if (!_authenticationService.IsAuthorized)
                {
                    await NavigationService.NavigateToWelcomePageAsync();

                    return;
                }

                Message = "Contacting server ...";

                PassengerService.ClearStoredNotification();
                var navigationData = await _passengerService.GetNavigationByClientStatus();

                // An error result is rethrown so it ends in the same dialog as any other startup
                // failure.
                if (navigationData.Type == NavigationDataType.Error)
                {
                    throw navigationData.Exception;
                }

                // Navigation is passed to Page.Hide as a callback rather than run directly here.
                Page.Hide(async () =>
                {
                    await NavigationService.SafeNavigateAsync(navigationData.Uri, navigationData.Parameters);
                });
            }
            catch (Exception ex)
            {
                // Cleared before the dialog is awaited so the refresh indicator stops while the
                // error is shown. The finally block clears it again.
                IsRefreshing = false;

                await DialogPopup.ShowError("Error", ex.Message, "OK", () => { _closeAppService.CloseApp(); });
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        private async Task DownloadAssets()
        {
            try
            {
                double scale = 1;
                // The stored value is split on ';' and its third field is read as the scale.
                // Commas become dots so "1080;1920;2,625" parses as 2.625 under the invariant
                // culture. With no stored value the scale stays 1.
                var display = Preferences.Get("DeviceDisplay", string.Empty);
                if (!string.IsNullOrWhiteSpace(display))
                {
                    scale = double.Parse(display.Split(';')[2].Replace(",", "."), CultureInfo.InvariantCulture);
                }

                // Scale below 1.5 gives "1". From 1.5 up to 2 gives "1.5" on Android and "1"
                // elsewhere. Below 3 gives "2", below 4 gives "3", and anything higher gives "4".
                // For example, 2.625 gives "2".
                string carClassImageSuffix =
                    scale < 1.5 ? "1" :
                    scale < 2.0 ? DeviceInfo.Platform == DevicePlatform.Android ? "1.5" : "1" :
                    scale < 3.0 ? "2" :
                    scale < 4.0 ? "3" : "4";

                // A configured "AssetsUrl" setting replaces the default base address.
                string carClassBaseUrl = SettingsService.GetValueOrDefault("AssetsUrl", "https://assets.example/passengerappassets");

                string path = _diskCache.GetOrCreatePath("imgcache");

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // The six images download concurrently. If any of them fails, the combined task
                // faults and the catch below wraps the error.
                await Task.WhenAll(
                    DownloadAndCacheIfNotExistsAsync(Path.Combine(path, "carclass_econ.png"), "carclass_econ", carClassBaseUrl, carClassImageSuffix),
                    DownloadAndCacheIfNotExistsAsync(Path.Combine(path, "carclass_luxury.png"), "carclass_luxury", carClassBaseUrl, carClassImageSuffix),
                    DownloadAndCacheIfNotExistsAsync(Path.Combine(path, "carclass_suv.png"), "carclass_suv", carClassBaseUrl, carClassImageSuffix),
                    DownloadAndCacheIfNotExistsAsync(Path.Combine(path, "carclass_van.png"), "carclass_van", carClassBaseUrl, carClassImageSuffix),
                    DownloadAndCacheIfNotExistsAsync(Path.Combine(path, "carclass_boat.png"), "carclass_boat", carClassBaseUrl, carClassImageSuffix),
                    DownloadAndCacheIfNotExistsAsync(Path.Combine(path, "carclass_taxi.png"), "carclass_taxi", carClassBaseUrl, carClassImageSuffix));

            }
            catch (Exception ex)
            {
                TrackError(ex);
                // RefreshAsync shows only this wrapper's message to the user; the original
                // exception is kept as the inner exception and sent to TrackError.
                throw new Exception("Error downloading assets. Please try again.", ex);
            }
        }

        private async Task DownloadAndCacheIfNotExistsAsync(string localPath, string key, string baseUrl, string suffix)
        {
            // An existing file is never downloaded again, so each image is fetched once per cache
            // path.
            if (!File.Exists(localPath))
            {
                Message = "Downloading assets ...";

                string imageUrl = string.Format(CultureInfo.InvariantCulture, "{0}/{1}@{2}x.png", baseUrl, key, suffix);
                byte[] bytes = await DownloadImageAsync(imageUrl);

                if (bytes == null)
                {
                    throw new Exception("Unable to download resource.");
                }

                File.WriteAllBytes(localPath, bytes);
            }
        }

        /// <summary>
        /// A variant without a density suffix that builds "{base}/{key}.png". Note that its base
        /// URL comes before the key, unlike the other overload.
        /// </summary>
        private async Task DownloadAndCacheIfNotExistsAsync(string localPath, string baseUrl, string key)
        {
            if (!File.Exists(localPath))
            {
                Message = "Downloading assets ...";

                string imageUrl = string.Format(CultureInfo.InvariantCulture, "{0}/{1}.png", baseUrl, key);
                byte[] bytes = await DownloadImageAsync(imageUrl);

                if (bytes == null)
                {
                    throw new Exception("Unable to download resource.");
                }

                File.WriteAllBytes(localPath, bytes);
            }
        }

        private async Task<byte[]> DownloadImageAsync(string imageUrl)
        {
            // A new client with a 60-second timeout is created for each image and disposed when
            // the method ends.
            using var client = new System.Net.Http.HttpClient()
            {
                Timeout = TimeSpan.FromSeconds(60)
            };

            using (System.Net.Http.HttpResponseMessage httpResponse = await client.GetAsync(imageUrl))
            {
                // Only status 200 returns bytes. Any other status, including other success codes,
                // throws.
                if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return await httpResponse.Content.ReadAsByteArrayAsync();
                }

                throw new Exception("Unable to download resource.");
            }
        }

        private async Task ProcessNotificationAsync(IDictionary<string, object> data)
        {
            Message = string.Empty;

            // The indexer throws if "Type" is missing. Only an exact, case-sensitive
            // "DeletedClient" triggers any action; any other type only clears Message.
            if (string.Equals((string)data["Type"], "DeletedClient", StringComparison.Ordinal))
            {
                // Local data is cleared and the user is logged out before the dialog appears, so
                // the account is already removed on this device while the message shows.
                await _passengerService.ClearLocalData();
                _authenticationService.Logout();

                await DialogPopup.Show("dlg_cancel.png", "YOUR ACCOUNT WAS DELETED", "please contact us", "Ok", null);
            }
        }
        #endregion
    }
}
