/*
 * Declares asynchronous Google Maps lookups: directions between two points, place details by place
 * id, place predictions and reverse geocoding.
 */
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Google.Maps.Geocoding;
using Rensaria.Services.Internals;
using System.Threading.Tasks;

namespace Rensaria.Services.Abstractions
{
    public interface IGoogleMapsService
    {
        Task<GoogleMapsDirections> GetDirections(
            LatLng origin, LatLng destination, bool avoidTolls = false);

        Task<GmsDetailsResult> GetDetails(string placeId);

        Task<GmsPlaceResult> GetPredictions(string searchText);

        /// <summary>
        /// This overload takes a position and radius without search text, and it returns
        /// GmsNearbyResult rather than GmsPlaceResult; strictBounds defaults to false.
        /// </summary>
        Task<GmsNearbyResult> GetPredictions(
            LatLng position, int radiusInMeters, bool strictBounds = false);

        Task<GmsPlaceResult> GetPredictions(string searchText, LatLng position);

        Task<GmsPlaceResult> GetPredictions(
            string searchText, LatLng position, int radiusInMeters, bool strictBounds = false);

        Task<Response> ReverseGeocodeAsync(LatLng position);
    }
}
