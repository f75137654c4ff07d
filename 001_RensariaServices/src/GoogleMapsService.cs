/*
 * Gives callers one entry point for directions, place details, predictions, nearby search and
 * reverse geocoding, by turning LatLng values and plain arguments into IGoogleMapsApi calls. The
 * constructor stores a base URL and three keys, and nothing changes them afterwards, so the
 * methods can be called in any order. Each method builds a Refit client for the stored URL with
 * Newtonsoft JSON serialization, splits each LatLng into latitude and longitude, adds the matching
 * key and returns the API task without awaiting it. Directions use the maps key, reverse geocoding
 * uses the geocode key, and details and predictions use the places key.
 */
using System.Threading.Tasks;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Google.Maps.Geocoding;
using Rensaria.Services.Internals;
using Refit;

namespace Rensaria.Services
{
    public class GoogleMapsService : IGoogleMapsService
    {
        private readonly string _gmapsUrl;
        private readonly string _gmapsKey;
        private readonly string _placesApiKey;
        private readonly string _geocodeApiKey;

        public GoogleMapsService(string gmapsUrl, string gmapsKey, string placesApiKey, string geocodeApiKey)
        {
            _gmapsUrl = gmapsUrl;
            _gmapsKey = gmapsKey;
            _placesApiKey = placesApiKey;
            _geocodeApiKey = geocodeApiKey;
        }

        public Task<GoogleMapsDirections> GetDirections(LatLng origin, LatLng destination, bool avoidTolls = false)
        {
            // A new client is built on every call, and nothing is cached between calls.
            var api = RestService.For<IGoogleMapsApi>(_gmapsUrl, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            // Units are always "metric". When avoidTolls is false, an empty string is passed where
            // "tolls" would go.
            return api.GetDirections(origin.Lat, origin.Lng, destination.Lat, destination.Lng, "metric", _gmapsKey,
                avoidTolls ? "tolls" : "");
        }

        public Task<GmsDetailsResult> GetDetails(string placeId)
        {
            var api = RestService.For<IGoogleMapsApi>(_gmapsUrl, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            return api.GetDetails(placeId, _placesApiKey);
        }

        public Task<GmsPlaceResult> GetPredictions(string searchText)
        {
            var api = RestService.For<IGoogleMapsApi>(_gmapsUrl, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            return api.GetPredictions(searchText, _placesApiKey);
        }

        public Task<GmsPlaceResult> GetPredictions(string searchText, LatLng position)
        {
            var api = RestService.For<IGoogleMapsApi>(_gmapsUrl, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            return api.GetPredictions(searchText, position.Lat, position.Lng, _placesApiKey);
        }

        public Task<GmsPlaceResult> GetPredictions(string searchText, LatLng position, int radiusInMeters,
            bool strictBounds)
        {
            var api = RestService.For<IGoogleMapsApi>(_gmapsUrl, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            return api.GetPredictions(searchText, position.Lat, position.Lng,
                radiusInMeters, strictBounds, _placesApiKey);
        }

        /// <summary>
        /// This overload takes no search text and returns a GmsNearbyResult instead of a
        /// GmsPlaceResult.
        /// </summary>
        public Task<GmsNearbyResult> GetPredictions(LatLng position, int radiusInMeters, bool strictbounds)
        {
            var api = RestService.For<IGoogleMapsApi>(_gmapsUrl, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            return api.GetPredictions(position.Lat, position.Lng,
                radiusInMeters, strictbounds, _placesApiKey);
        }

        public Task<Response> ReverseGeocodeAsync(LatLng position)
        {
            var api = RestService.For<IGoogleMapsApi>(_gmapsUrl, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            // This call uses the geocode key, not the places key that details and predictions use.
            return api.ReverseGeocodeAsync(position.Lat, position.Lng, _geocodeApiKey);
        }
    }
}
