/*
 * Reports that a ride is arriving, with the booking id and current position.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class ArrivingRideBindingModel
    {
        public long BookingId { get; set; }

        public LatLng LatLng { get; set; }
    }
}
