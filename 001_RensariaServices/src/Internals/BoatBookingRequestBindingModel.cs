/*
 * Carries the pickup location, the drop-off location and the pickup date and time for a boat
 * booking request, each as a Torrizo view model.
 */
using Rensaria.Services.Abstractions.Models;

namespace Rensaria.Services.Internals
{
    public class BoatBookingRequestBindingModel
    {
        public TorrizoLocationViewModel PickupLocation { get; set; }
        public TorrizoLocationViewModel DropoffLocation { get; set; }
        public TorrizoDateTimeViewModel PickUpDateTime { get; set; }
    }
}
