/*
 * Describes one purchasable offer item, with a decimal price and a flag for whether it needs
 * delivery.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class OfferItemViewModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public bool NeedsDelivery { get; set; }
        public decimal Price { get; set; }
    }
}
