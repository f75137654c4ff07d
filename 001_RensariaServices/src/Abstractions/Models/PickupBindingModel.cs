/*
 * Pairs a booking id with a coordinate pair for a pickup call.
 */
using Rensaria.Services.Abstractions.Models;

namespace Rensaria.Services.Abstractions.Models
{
    public class PickupBindingModel
    {
        public long BookingId { get; set; }
        public LatLng LatLng { get; set; }
    }
}
