/*
 * Describes a car service family by its id, name and two descriptions, plus its maximum luggage
 * and passenger counts.
 */
namespace Rensaria.Services.Models
{
    public class CarServiceFamilyViewModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string SubDescription { get; set; }
        public int MaxLuggages { get; set; }
        public int MaxPassengers { get; set; }
    }
}
