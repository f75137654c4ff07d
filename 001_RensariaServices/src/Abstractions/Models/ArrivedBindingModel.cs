/*
 * Reports arrival for a booking, with its id and current position.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class ArrivedBindingModel
    {
        public long BookingId { get; set; }

        public LatLng LatLng { get; set; }
    }
}
