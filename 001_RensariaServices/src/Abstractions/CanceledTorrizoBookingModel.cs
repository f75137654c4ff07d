/*
 * Carries the details of one canceled booking: the user, the driver, the booking and request ids,
 * the reschedule and book-later flags, and both statuses as plain strings.
 */
namespace Rensaria.Services.Abstractions
{
    public class CanceledTorrizoBookingModel
    {
        public string UserId { get; set; }

        public string DriverName { get; set; }
        
        public long BookingId { get; set; }

        public long BookingRequestId { get; set; }

        public bool Rescheduled { get; set; }

        public bool BookLater { get; set; }

        public string BookingStatus { get; set; }

        public string BookingRequestStatus { get; set; }
    }
}
