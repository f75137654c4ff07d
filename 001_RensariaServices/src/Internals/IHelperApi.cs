/*
 * Fetches server-rendered static maps of a ride, keyed by booking id, transfer booking request id
 * or booking request id, and forwards log entries to the server. Each map request sends width,
 * height and completion state in the query string.
 */
using Refit;
using System.Net.Http;
using System.Threading.Tasks;

namespace Rensaria.Services.Internals
{
    [Headers("Authorization: Bearer")]
    internal interface IHelperApi
    {
        [Post("/api/Helper/LogExternal")]
        Task LogExternal(LogExternalBindingModel model);

        /// <summary>
        /// Because the return type is HttpContent, Refit returns the raw response body without
        /// deserializing it, and the caller reads the bytes itself.
        /// </summary>
        [Get("/api/Helper/GetStaticMapForRideFromBookingId?bookingId={bookingId}&width={width}&height={height}&isCompleted={isCompleted}")]
        Task<HttpContent> GetStaticMapForRideFromBookingId(long bookingId, int width, int height, bool isCompleted);

        [Get("/api/Helper/GetStaticMapForRide?transferBookingRequestId={transferBookingRequestId}&width={width}&height={height}&isCompleted={isCompleted}")]
        Task<HttpContent> GetStaticMapForRide(long transferBookingRequestId, int width, int height, bool isCompleted);

        [Get("/api/Helper/GetStaticMapForRideFromBookingRequestId?bookingRequestId={bookingRequestId}&width={width}&height={height}&isCompleted={isCompleted}")]
        Task<HttpContent> GetStaticMapForRideFromBookingRequestId(long bookingRequestId, int width, int height, bool isCompleted);
    }
}
