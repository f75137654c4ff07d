/*
 * Describes a named place within a zone. It has a place id, address, position, an Order number, an
 * icon URL and an airport code.
 */
using Rensaria.Services.Abstractions.Models;

namespace Rensaria.Services.Internals
{
    public class WellKnownLocationViewModel
    {
        public long Id { get; set; }
        public long ZoneId { get; set; }
        public string Name { get; set; }
        public string PlaceId { get; set; }
        public string Address { get; set; }
        public LatLng Position { get; set; }
        public int Order { get; set; }
        public string IconUrl { get; set; }
        public string AirportCode { get; set; }
    }
}
