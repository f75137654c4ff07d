/*
 * Describes a nearby driver: id, name, category, position and bearing, a book-now pricing flag,
 * category promotions and an optional estimated time to pickup.
 */
using System.Collections.Generic;

namespace Rensaria.Services.Abstractions.Models
{
    public class TorrizoDriverInfoViewModel
    {
        public long DriverId { get; set; }

        public string DriverName { get; set; }

        public long CategoryId { get; set; }

        public string CategoryDescription { get; set; }

        public LatLng LatLng { get; set; }

        public string BearingInfo { get; set; }

        public bool CalculateBookNowPriceBasedOnRequestedCar { get; set; }

        /// <summary>
        /// Each entry pairs a requested category id with an active flag.
        /// </summary>
        public List<TorrizoCategoryPromotionViewModel> TorrizoCategoryPromotions { get; set; }

        public double? EstimatedTimeToPickup { get; set; }
    }
}
