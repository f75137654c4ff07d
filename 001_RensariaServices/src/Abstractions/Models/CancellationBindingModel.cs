/*
 * Input for canceling a booking: its id, free-text notes and a position.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class CancellationBindingModel
    {
        public long BookingId { get; set; }

        public string Notes { get; set; }

        public LatLng LatLng { get; set; }
    }
}
