/*
 * Pairs a booking id with a place id, an address and a location.
 */
using Rensaria.Services.Abstractions.Models;

namespace Rensaria.Services.Models
{
    public class UpdateDroffLocationByBookingIdBindingModel
    {
        public long BookingId { get; set; }
        public string PlaceId { get; set; }
        public string Address { get; set; }
        public LatLng Location { get; set; }
    }
}
