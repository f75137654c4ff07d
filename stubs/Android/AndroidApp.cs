// Stand-in for Android.App (Activity, Application, NotificationManager), AppCompat's
// AppCompatActivity and the system services the app asks for: input method, location, settings.
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Xamarin.Essentials.Hosting;

namespace Android.App
{
    public class Activity : ContextWrapper
    {
        private Window _window;

        /// <summary>True once the app has been closed (FinishAffinity, or back past the first screen).</summary>
        public static bool IsFinished { get; internal set; }

        /// <summary>The activity created last: the one on the screen.</summary>
        public static Activity Current { get; private set; }

        public Intent Intent { get; set; }

        public View CurrentFocus => Xamarin.Forms.Platform.Android.Platform.FocusedView(this);

        public Window Window => _window ?? (_window = new Window(this));

        /// <summary>Closes the app: the main looper stops.</summary>
        public void FinishAffinity()
        {
            IsFinished = true;
            Looper.MainLooper?.Quit();
        }

        public virtual void OnBackPressed()
        {
            FinishAffinity();
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        internal void Create(Bundle savedInstanceState)
        {
            Current = this;
            OnCreate(savedInstanceState);
        }

        internal void Resume() => OnResume();
    }

    public class Application : ContextWrapper
    {
        private static readonly Lazy<Application> _context = new Lazy<Application>(() => new Application());

        /// <summary>The application context; valid for the life of the app.</summary>
        public static Context Context => _context.Value;
    }

    public class NotificationManager : Java.Lang.Object
    {
        public void CancelAll() => DeviceHost.Log("notifications", "cleared");
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        /// <summary>The GPS is on unless DEVICE_GPS is "off".</summary>
        public bool IsProviderEnabled(string provider)
        {
            return provider == GpsProvider
                && !string.Equals(Environment.GetEnvironmentVariable("DEVICE_GPS"), "off", StringComparison.OrdinalIgnoreCase);
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0
    }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>The keyboard is up only while a view of the window has focus.</summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            if (windowToken == null)
            {
                return false;
            }

            DeviceHost.Log("keyboard", "hidden");
            return true;
        }
    }
}
