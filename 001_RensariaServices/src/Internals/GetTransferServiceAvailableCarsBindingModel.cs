/*
 * Request body naming a fleet location, a pickup time and place, a drop-off place and a book-later
 * flag, with no serialization attributes on any property.
 */
using Rensaria.Services.Abstractions.Models;
using Refit;
using Newtonsoft.Json;

namespace Rensaria.Services.Internals
{
    internal class GetTransferServiceAvailableCarsBindingModel
    {
        public long FleetLocationId { get; set; }

        public TorrizoDateTimeViewModel PickupDateTime { get; set; }

        public TorrizoLocationViewModel PickupLocation { get; set; }

        public TorrizoLocationViewModel DropoffLocation { get; set; }
        public bool IsBookLater { get; set; }
    }
}
