/*
 * Reports whether the GPS location provider is on and opens the system location-settings screen,
 * where the user can switch it on.
 */
using LorneTix.Passenger.Interfaces;
using Android.App;
using Android.Content;
using Android.Locations;

namespace LorneTix.Passenger.Droid.Services
{
    public class LocationServiceManager : ILocationServiceManager
    {
        private readonly ContextWrapper _ctx;
        private readonly LocationManager _manager;

        /// <summary>
        /// Only the GPS provider is checked, so network-based location alone reads as disabled.
        /// </summary>
        public bool IsEnabled => _manager.IsProviderEnabled (LocationManager.GpsProvider);

        public void Start ()
        {
            // Only opens the settings screen; it does not change any setting itself.
            _ctx.StartActivity (new Intent (Android.Provider.Settings.ActionLocationSourceSettings));
        }

        public LocationServiceManager (ContextWrapper ctx) {
            _ctx = ctx;
            _manager = (LocationManager)_ctx.GetSystemService (Context.LocationService);
        }
    }
}
