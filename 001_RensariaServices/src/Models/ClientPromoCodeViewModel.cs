/*
 * Describes a client's promo code. It holds the usage limit and current usage count, an optional
 * discount amount and an optional discount percentage, the expiry and redeemed dates, and an
 * active flag.
 */
using System;

namespace Rensaria.Services.Models
{
    public class ClientPromoCodeViewModel
    {
        public string Code { get; set; }
        public int MaxNumberOfUsages { get; set; }
        public int CurrentNumberOfUsages { get; set; }
        public decimal? DiscountAmount { get; set; }
        public int? DiscountPercentage { get; set; }
        public DateTime? Expiration { get; set; }
        public DateTime? RedeemedDate { get; set; }
        public bool Active { get; set; }
    }
}
