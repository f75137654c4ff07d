/*
 * Sends a coordinate pair and a category name to filter offers.
 */
using Rensaria.Services.Abstractions.Models;

namespace Rensaria.Services.Abstractions.Models
{
    public class GetAllValidOffersBindingModel
    {
        public LatLng LatLng { get; set; }
        public string CategoryName { get; set; }
    }
}
