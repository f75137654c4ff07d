using System.Collections.Generic;
using Rensaria.Services.Abstractions.Models;

namespace LorneTix.Passenger.Models
{
    /// <summary>
    /// A food order in the making or read back: the offer, where it goes and the items chosen.
    /// </summary>
    public class OfferModel
    {
        public OfferViewModel Offer { get; set; }

        public TorrizoLocationViewModel DeliveryLocation { get; set; }

        public List<OrderDetail> OrderDetails { get; } = new List<OrderDetail>();
    }
}
