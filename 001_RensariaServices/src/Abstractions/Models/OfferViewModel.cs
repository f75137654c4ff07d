/*
 * Describes an offer with its partner name, an int availability and a category given as an id plus
 * display text.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class OfferViewModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public string PartnerName { get; set; }
        /// <summary>
        /// Availability is a plain int, and no bound is set on it here.
        /// </summary>
        public int Availability { get; set; }
        public OfferCategory OfferCategory { get; set; }
    }

    public class OfferCategory
    {
        public long Id { get; set; }
        public string Display { get; set; }
    }
}
