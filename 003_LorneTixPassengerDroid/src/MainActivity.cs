using System.Globalization;
using Android.OS;
using LorneTix.Passenger.Droid.Services;
using LorneTix.Passenger.Interfaces;
using LorneTix.Passenger.Services;
using Prism;
using Prism.Ioc;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;

namespace LorneTix.Passenger.Droid
{
    /// <summary>
    /// Hosts the Forms app: starts Forms, records the display for the pages that scale images to
    /// it, and loads the app with this activity's platform services.
    /// </summary>
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

            Xamarin.Forms.Forms.Init(this, bundle);

            // Read back as "width;height;density" by the pages that size images to the screen.
            var metrics = Resources.DisplayMetrics;
            Preferences.Set("DeviceDisplay", string.Format(CultureInfo.InvariantCulture, "{0};{1};{2}",
                metrics.WidthPixels, metrics.HeightPixels, metrics.Density));

            LoadApplication(new App(new AndroidInitializer(this)));
        }
    }

    /// <summary>
    /// Registers the Android implementations of the app's platform services, each bound to the
    /// activity.
    /// </summary>
    public class AndroidInitializer : IPlatformInitializer
    {
        private readonly MainActivity _activity;

        public AndroidInitializer(MainActivity activity)
        {
            _activity = activity;
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            var notificationService = new NotificationService();

            containerRegistry.RegisterInstance<IAssetHelper>(new AssetHelper(_activity));
            containerRegistry.RegisterInstance<IDiskCache>(new DiskCache(_activity));
            containerRegistry.RegisterInstance<ICloseAppService>(new CloseAppService(_activity));
            containerRegistry.RegisterInstance<IFacebookEventService>(new FacebookEventService(_activity));
            containerRegistry.RegisterInstance<IKeyboardHelper>(new KeyboardHelper(_activity));
            containerRegistry.RegisterInstance<ILocationServiceManager>(new LocationServiceManager(_activity));
            containerRegistry.RegisterInstance<IVersionInfo>(new VersionInfo());
            containerRegistry.RegisterInstance<IMapService>(new MapService());
            containerRegistry.RegisterInstance<INotificationServiceHelper>(notificationService);
            containerRegistry.RegisterInstance<INotificationService>(notificationService);
        }
    }
}
