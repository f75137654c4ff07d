/*
 * Backs the settings screen. It shows the version and environment, lets the user edit three
 * booking and refresh values, and re-registers the push notification token. The constructor loads
 * the three values from SettingsService with defaults, and each setter writes a change straight
 * back under a key equal to the property name. ResetFirebaseTokenCommand resets the token through
 * the notification helper. If a token is available afterwards, the command registers it with the
 * messaging service together with a description of the device.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Internals;
using MvvmHelpers;
using Plugin.FirebasePushNotification;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using Xamarin.Essentials;
using Xamarin.Forms;
 
namespace LorneTix.Passenger.ViewModels
{
    public class SettingsPageViewModel : ViewModelBase
    {
        private int _bookTimeStepInMinutes;
        private int _refreshIntervalInSeconds;
        private bool _bookTimeConstraintEnabled;
        private readonly IVersionInfo _versionInfo;
        private readonly IAuthenticationService _authenticationService;
        private readonly IMessagingService _messagingService;
        private readonly INotificationServiceHelper _notificationServiceHelper;

        public string Version => _versionInfo.Version;
        public string Environment => SettingsService.Environment;
        public bool IsDevOrTestEnv => SettingsService.IsDevOrTestEnv;

        public int BookTimeStepInMinutes
        {
            get => _bookTimeStepInMinutes;
            // SetProperty calls the callback only when the value actually changes, so assigning
            // the current value writes nothing to storage.
            set => SetProperty(ref _bookTimeStepInMinutes, value, 
                () => SettingsService.AddOrUpdateValue("BookTimeStepInMinutes", value) );
        }

        public bool BookTimeConstraintEnabled
        {
            get => _bookTimeConstraintEnabled;
            set => SetProperty(ref _bookTimeConstraintEnabled, value, 
                () => SettingsService.AddOrUpdateValue("BookTimeConstraintEnabled", value));
        }

        public int RefreshIntervalInSeconds
        {
            get => _refreshIntervalInSeconds;
            set => SetProperty(ref _refreshIntervalInSeconds, value,
                () => SettingsService.AddOrUpdateValue("RefreshIntervalInSeconds", value));
        }

        public DelegateCommand ResetFirebaseTokenCommand { get; }


        public SettingsPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ISettingsService settingsService, IVersionInfo versionInfo, IAuthenticationService authenticationService, IMessagingService messagingService, INotificationServiceHelper notificationServiceHelper) : base(navigationService, pageDialogService, settingsService)
        {
            _versionInfo = versionInfo;
            _authenticationService = authenticationService;
            _messagingService = messagingService;
            _notificationServiceHelper = notificationServiceHelper;
            // The fields are set directly, not through the properties, so loading stored values
            // neither writes them back nor raises change notifications. With nothing stored, the
            // step is 10 minutes, the constraint is on and the refresh interval is 10 seconds.
            _bookTimeStepInMinutes = SettingsService.GetValueOrDefault("BookTimeStepInMinutes", 10);
            _bookTimeConstraintEnabled = SettingsService.GetValueOrDefault("BookTimeConstraintEnabled", true);
            _refreshIntervalInSeconds = SettingsService.GetValueOrDefault("RefreshIntervalInSeconds", 10);

            ResetFirebaseTokenCommand = new DelegateCommand(async () =>
            {
                try
                {
                    await _notificationServiceHelper.ResetToken();
                    // An empty token after the reset means there is nothing to register, so the
                    // call to the messaging service is skipped.
                    if (!string.IsNullOrEmpty(CrossFirebasePushNotification.Current.Token))
                    {
                        // Joins the device type, model, manufacturer, name, platform and OS
                        // version into one readable string for the registration record.
                        var deviceInfo = $"Type:{DeviceInfo.DeviceType.ToString()} - " +
                                         $"Mode:{DeviceInfo.Model} " +
                                         $"- Manufacturer:{DeviceInfo.Manufacturer} - " +
                                         $"Name:{DeviceInfo.Name} - OS: " +
                                         $"{DeviceInfo.Platform.ToString()} v{DeviceInfo.VersionString}";

                        // AppVersion joins the package name and version string. DeviceTypeId takes
                        // the Xamarin.Forms runtime platform name.
                        await _messagingService.RegisterDeviceToken(new RegisterDeviceTokenBindingModel
                        {
                            AppType = AppType.Passenger,
                            AppVersion = AppInfo.PackageName + " v" + AppInfo.VersionString,
                            DeviceTypeId = Device.RuntimePlatform,
                            DeviceInfo = deviceInfo,
                            Token = CrossFirebasePushNotification.Current.Token
                        });
                    }
                }
                catch (Exception e)
                {
                    // Failures from either the reset or the registration are caught here and
                    // passed to TrackError, so they do not escape the command.
                    TrackError("ResetFirebaseToken", e);
                }
            });
        }
    }
}
