/*
 * Wraps the last known device location lookup in two forms. One lets any exception reach the
 * caller; the other catches every exception and returns null instead.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace LorneTix.Passenger.Services
{
    public static class GeolocationServiceHelper
    {
        public static Task<Location> GetLastKnownLocationAsync()
        {
            return Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();
        }

        public static async Task<Location> GetSafeLastKnownLocationAsync()
        {
            try
            {
                return await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
