/*
 * Describes a stored payment card by id, funding type, brand and last four digits, and marks
 * whether it is the default card.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class CardViewModel
    {
        public string Id { get; set; }

        public string Funding { get; set; }

        public string Last4 { get; set; }

        public string Brand { get; set; }

        public bool IsDefault { get; set; }
    }
}
