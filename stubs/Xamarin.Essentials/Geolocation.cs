// Stand-in for Xamarin.Essentials Geolocation, Location and FeatureNotEnabledException: the device's
// position comes from DEVICE_LOCATION ("lat,lng"), and DEVICE_GPS=off switches location off.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message)
        {
        }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Current());

        /// <summary>
        /// Unlike the library, which asks the platform for a fresh position, this returns the same
        /// configured value as GetLastKnownLocationAsync, at once and with no permission check.
        /// </summary>
        public static Task<Location> GetLocationAsync() => Task.FromResult(Current());

        private static Location Current()
        {
            if (string.Equals(Environment.GetEnvironmentVariable("DEVICE_GPS"), "off", StringComparison.OrdinalIgnoreCase))
            {
                throw new FeatureNotEnabledException("Location services are not enabled on device.");
            }

            var text = Environment.GetEnvironmentVariable("DEVICE_LOCATION");
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            var parts = text.Split(',');
            if (parts.Length != 2
                || !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
            {
                throw new FormatException("DEVICE_LOCATION must be \"lat,lng\": " + text);
            }

            return new Location(latitude, longitude);
        }
    }
}
