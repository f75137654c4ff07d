/*
 * Binds the Google Maps web service endpoints for directions, place details, place autocomplete,
 * nearby search and reverse geocoding. The API key is passed on each call rather than through a
 * shared header. The GetPredictions overloads differ in which location filters they add, and the
 * last one calls nearby search and returns a different result type.
 */
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Google.Maps.Geocoding;
using Refit;
using System.Threading.Tasks;

namespace Rensaria.Services.Internals
{
    public interface IGoogleMapsApi
    {
        /// <summary>
        /// avoid has no placeholder in the template, so Refit appends it as an extra query
        /// parameter.
        /// </summary>
        [Get("/api/directions/json?origin={originLat},{originLng}&destination={destinationLat},{destinationLng}&units={units}&key={key}")]
        Task<GoogleMapsDirections> GetDirections(double originLat, double originLng, double destinationLat, double destinationLng, string units, string key,string avoid);

        [Get("/api/place/details/json?placeid={placeid}&key={key}")]
        Task<GmsDetailsResult> GetDetails(string placeId, string key);

        [Get("/api/place/autocomplete/json?input={input}&key={key}")]
        Task<GmsPlaceResult> GetPredictions(string input, string key);

        [Get("/api/place/autocomplete/json?input={input}&key={key}&location={locLat},{locLng}")]
        Task<GmsPlaceResult> GetPredictions(string input, double locLat, double locLng, string key);

        [Get("/api/place/autocomplete/json?input={input}&key={key}&location={locLat},{locLng}&radius={radius}&strictbounds={strictbounds}")]
        Task<GmsPlaceResult> GetPredictions(string input, double locLat, double locLng, int radius, bool strictbounds, string key);

        [Get("/api/place/nearbysearch/json?key={key}&location={locLat},{locLng}&radius={radius}")]
        Task<GmsNearbyResult> GetPredictions(double locLat, double locLng, int radius, bool strictbounds, string key);

        [Get("/api/geocode/json?latlng={latitude},{longitude}&key={key}")]
        Task<Response> ReverseGeocodeAsync(double latitude, double longitude, string key);
    }
}
