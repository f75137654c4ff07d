/*
 * Builds an order request from an offer id, an order date, a delivery address, a dropoff location
 * and item lines, where each line pairs an id with a quantity.
 */
using Rensaria.Services.Abstractions.Models;
using System;
using System.Collections.Generic;

namespace Rensaria.Services.Abstractions.Models
{
    public class OfferOrderDetailWithId
    {
        public long Id { get; set; }
        public int Quantity { get; set; }
    }

    public class OfferOrderBindingModel
    {
        public long OfferId { get; set; }
        public DateTime DateOfOrder { get; set; }
        public string Address { get; set; }
        public TorrizoLocationViewModel DropoffLocation { get; set; }
        public List<OfferOrderDetailWithId> OfferOrderDetails { get; set; }
        /// <summary>
        /// Payment is split across PaymentInfo, which is a PaymentMethodExtended, and two separate
        /// string references: a Stripe card id and a transaction id.
        /// </summary>
        public PaymentMethodExtended PaymentInfo { get; set; }
        public string StripeCardId { get; set; }
        public string PaymentTransactionId { get; set; }
        public string Notes { get; set; }
    }
}
