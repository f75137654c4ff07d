/*
 * Holds a place id, name, address and LatLng point, with a readable ToString and a Clone that
 * gives the copy its own coordinates.
 */
using Rensaria.Services.Internals;

namespace Rensaria.Services.Abstractions.Models
{
    public class TorrizoLocationViewModel
    {
        public string PlaceId { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public LatLng Geography { get; set; }

        public override string ToString()
        {
            // Without Geography the coordinate part is empty, giving "Address: X, LatLng: ". With
            // a point it gives "Address: X, LatLng:  Lat: 1.5 Lng: 2", with two spaces because the
            // coordinate text begins with one.
            var latLngText = this.Geography == null ? "" : $" Lat: {this.Geography.Lat} Lng: {this.Geography.Lng}";

            return $"Address: {this.Address}, LatLng: {latLngText}"; 
        }

        public TorrizoLocationViewModel Clone()
        {
            // Clone creates a new LatLng, so changing the copy's coordinates leaves the original
            // unchanged, while the string fields are shared as immutable values.
            return new TorrizoLocationViewModel
            {
                PlaceId = this.PlaceId,
                Name = this.Name,
                Address = this.Address,
                Geography = this.Geography == null ? null : new LatLng
                {
                    Lat = this.Geography.Lat,
                    Lng = this.Geography.Lng
                }

            };
        }
    }
}
