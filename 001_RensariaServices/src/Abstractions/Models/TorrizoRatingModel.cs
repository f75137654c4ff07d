/*
 * Rates a booking with an integer score and records whether it is paid.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class TorrizoRatingModel
    {
        public long BookingId { get; set; }
        public int Rating { get; set; }
        public bool IsPaid { get; set; }
    }
}
