using Rensaria.Services.Abstractions.Models;

namespace Rensaria.Services.Internals
{
    /// <summary>
    /// Locations are bare LatLng with separate address strings, unlike the binding model's
    /// TorrizoLocationViewModel.
    /// </summary>
    public class TorrizoDriverBookingRequestForClientViewModel
    {
        public long Id { get; set; }
        public string PickupAddress { get; set; }
        public LatLng PickupLocation { get; set; }
        public string DropoffAddress { get; set; }
        public LatLng DropoffLocation { get; set; }
        public TorrizoDateTimeViewModel PickUpDateTime { get; set; }
        public bool BookLater { get; set; }
    }
}
