// Stand-in for Xamarin.Essentials Geocoding and Placemark: reverse geocoding through the backend's
// Google Geocoding route (GET {DEVICE_SERVER_URL}/maps/api/geocode/json?latlng=lat,lng).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xamarin.Essentials.Hosting;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Placemark has only some of the library's properties here. Xamarin.Essentials also has
    /// CountryCode, PostalCode, AdminArea, SubAdminArea and SubLocality, so code that reads those
    /// does not compile against this stub.
    /// </summary>
    public class Placemark
    {
        public Location Location { get; set; }

        public string FeatureName { get; set; }

        public string Thoroughfare { get; set; }

        public string SubThoroughfare { get; set; }

        public string Locality { get; set; }

        public string CountryName { get; set; }
    }

    public static class Geocoding
    {
        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location)
        {
            if (location == null)
            {
                throw new ArgumentNullException(nameof(location));
            }

            return GetPlacemarksAsync(location.Latitude, location.Longitude);
        }

        public static async Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            // Without DEVICE_SERVER_URL this stub throws IOException, where the library asks the
            // platform geocoder.
            var server = DeviceHost.ServerUrl ?? throw new IOException("No geocoding service is reachable.");
            var latlng = latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture);
            var json = await _http.GetStringAsync(server + "/maps/api/geocode/json?latlng=" + latlng).ConfigureAwait(false);

            using (var document = JsonDocument.Parse(json))
            {
                var root = document.RootElement;
                var status = root.TryGetProperty("status", out var s) ? s.GetString() : "OK";
                if (status == "ZERO_RESULTS")
                {
                    return Enumerable.Empty<Placemark>();
                }

                if (status != "OK")
                {
                    throw new IOException("Geocoding failed: " + status);
                }

                var placemarks = new List<Placemark>();
                foreach (var result in root.GetProperty("results").EnumerateArray())
                {
                    placemarks.Add(ToPlacemark(result, latitude, longitude));
                }

                return placemarks;
            }
        }

        private static Placemark ToPlacemark(JsonElement result, double latitude, double longitude)
        {
            var components = result.TryGetProperty("address_components", out var c)
                ? c.EnumerateArray().ToList()
                : new List<JsonElement>();

            string Find(params string[] types) => types
                .Select(type => components.FirstOrDefault(x => x.TryGetProperty("types", out var t)
                                                               && t.EnumerateArray().Any(y => y.GetString() == type)))
                .Where(x => x.ValueKind == JsonValueKind.Object)
                .Select(x => x.GetProperty("long_name").GetString())
                .FirstOrDefault();

            var location = new Location(latitude, longitude);
            if (result.TryGetProperty("geometry", out var geometry) && geometry.TryGetProperty("location", out var point))
            {
                location = new Location(point.GetProperty("lat").GetDouble(), point.GetProperty("lng").GetDouble());
            }

            return new Placemark
            {
                Location = location,
                FeatureName = Find("street_number", "premise", "point_of_interest", "establishment"),
                Thoroughfare = Find("route"),
                SubThoroughfare = Find("street_number"),
                Locality = Find("locality", "postal_town", "administrative_area_level_3"),
                CountryName = Find("country")
            };
        }
    }
}
