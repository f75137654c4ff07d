/*
 * Pairs a booking id with a coordinate pair to start a scheduled ride.
 */
using Rensaria.Services.Abstractions.Models;

namespace Rensaria.Services.Abstractions.Models
{
    public class StartBookLaterRideBindingModel
    {
        public long BookingId { get; set; }
        public LatLng LatLng { get; set; }
    }
}
