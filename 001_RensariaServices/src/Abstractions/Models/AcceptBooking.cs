/*
 * Carries an assigned booking request id and a coordinate pair for an accept call.
 */
using Rensaria.Services.Abstractions.Models;

namespace Rensaria.Services.Abstractions.Models
{
    public class AcceptBooking
    {
        public long AssignedBookingRequestId { get; set; }
        public LatLng LatLng { get; set; }
    }
}
