// Stand-in for the Android bindings the app uses: the Play services map model (LatLng, Marker,
// Polyline), Firebase.Iid's instance id and the Facebook app events logger.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Java.Math;
using Java.Util;
using Xamarin.Essentials;
using Xamarin.Essentials.Hosting;

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            // The values are kept as given, while the Play services class clamps latitude to
            // -90..90 and wraps longitude into -180..180.
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public class Marker : Java.Lang.Object
    {
        public bool IsInfoWindowShown { get; private set; }

        public void ShowInfoWindow() => IsInfoWindowShown = true;

        public void HideInfoWindow() => IsInfoWindowShown = false;
    }

    public class Polyline : Java.Lang.Object
    {
        private List<LatLng> _points = new List<LatLng>();

        public IList<LatLng> Points
        {
            get => _points.ToList();
            set => _points = value?.ToList() ?? new List<LatLng>();
        }
    }
}

namespace Firebase.Iid
{
    /// <summary>The device's push token, kept where the push plugin keeps it.</summary>
    public class FirebaseInstanceId : Java.Lang.Object
    {
        private const string Store = "Plugin.FirebasePushNotification";
        private const string TokenKey = "FirebaseTokenKey";
        private static readonly object _lock = new object();

        private FirebaseInstanceId()
        {
        }

        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>The stored token, or a new one when there is none.</summary>
        public string Token
        {
            get
            {
                lock (_lock)
                {
                    var token = Preferences.Get(TokenKey, null, Store);
                    if (string.IsNullOrEmpty(token))
                    {
                        // A missing token is made here at once from a random GUID; Firebase
                        // instead gets one from its servers and can give null until then.
                        token = System.Guid.NewGuid().ToString("N");
                        Preferences.Set(TokenKey, token, Store);
                    }

                    return token;
                }
            }
        }

        public void DeleteInstanceId()
        {
            lock (_lock)
            {
                Preferences.Remove(TokenKey, Store);
            }
        }
    }
}

namespace Xamarin.Facebook.AppEvents
{
    /// <summary>App events go to the device log as "facebook: EVENT ...".</summary>
    public class AppEventsLogger : Java.Lang.Object
    {
        private AppEventsLogger()
        {
        }

        public static AppEventsLogger NewLogger(Context context) => new AppEventsLogger();

        public void LogEvent(string eventName) => DeviceHost.Log("facebook", eventName);

        public void LogEvent(string eventName, Bundle parameters) => DeviceHost.Log("facebook", eventName + " " + parameters);

        public void LogPurchase(BigDecimal purchaseAmount, Currency currency, Bundle parameters)
        {
            DeviceHost.Log("facebook", "fb_mobile_purchase " + purchaseAmount + " " + currency + " " + parameters);
        }
    }
}
