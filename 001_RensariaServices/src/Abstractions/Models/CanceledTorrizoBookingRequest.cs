/*
 * Identifies a canceled request by both the assignment id and the booking request id.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class CanceledTorrizoBookingRequest
    {
        public long AssignedTorrizoBookingRequestId { get; set; }
        public long BookingRequestId { get; set; }
        public string Name { get; set; }
    }
}
