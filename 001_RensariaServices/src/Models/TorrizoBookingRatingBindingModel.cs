/*
 * Internal payload that pairs a booking id with a rating and a paid flag.
 */
namespace Rensaria.Services.Models
{
    internal class TorrizoBookingRatingBindingModel
    {
        public long BookingId { get; set; }
        public int Rating { get; set; }
        public bool IsPaid { get; set; }
    }
}
