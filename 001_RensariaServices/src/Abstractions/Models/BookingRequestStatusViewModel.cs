/*
 * Describes a booking request's state: its id, the requested category, whether it is booked for
 * later, and its pickup and dropoff locations.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class BookingRequestStatusViewModel
    {
        public long BookingRequestId { get; set; }

        public long RequestedTorrizoCategoryId { get; set; }

        public bool BookLater { get; set; }

        public TorrizoLocationViewModel PickupLocationViewModel { get; set; }

        public TorrizoLocationViewModel DropoffLocationViewModel { get; set; }
    }
}
