/*
 * Pairs a booking request id with a notes text.
 */
namespace Rensaria.Services.Internals
{
    public class UpdateBookingRequestNotesModel
    {
        public long BookingRequestId { get; set; }
        public string Notes { get; set; }
    }
}
