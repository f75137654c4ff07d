// Stand-in for Plugin.Geolocator: the device's position and its reverse-geocoded addresses, through
// Xamarin.Essentials Geolocation and Geocoding.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class Address
    {
        public string Thoroughfare { get; set; }

        public string FeatureName { get; set; }

        public string Locality { get; set; }

        public string CountryName { get; set; }
    }

    public interface IGeolocator
    {
        Task<Position> GetPositionAsync();

        Task<IEnumerable<Address>> GetAddressesForPositionAsync(Position position);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new DeviceGeolocator();

        private sealed class DeviceGeolocator : IGeolocator
        {
            /// <summary>
            /// Takes no arguments here, unlike the plugin's GetPositionAsync, which also accepts a
            /// timeout, a cancellation token and an includeHeading flag.
            /// </summary>
            public async Task<Position> GetPositionAsync()
            {
                var location = await Geolocation.GetLocationAsync().ConfigureAwait(false)
                    ?? throw new InvalidOperationException("The device's position is unavailable.");
                return new Position(location.Latitude, location.Longitude);
            }

            public async Task<IEnumerable<Address>> GetAddressesForPositionAsync(Position position)
            {
                if (position == null)
                {
                    throw new ArgumentNullException(nameof(position));
                }

                var placemarks = await Geocoding.GetPlacemarksAsync(position.Latitude, position.Longitude).ConfigureAwait(false);
                return placemarks.Select(x => new Address
                {
                    Thoroughfare = x.Thoroughfare,
                    FeatureName = x.FeatureName,
                    Locality = x.Locality,
                    CountryName = x.CountryName
                }).ToList();
            }
        }
    }
}
