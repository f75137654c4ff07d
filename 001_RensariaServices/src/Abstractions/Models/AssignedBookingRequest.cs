using Rensaria.Services.Abstractions.Models;

namespace Rensaria.Services.Abstractions.Models
{
    /// <summary>
    /// Booking request offered to a driver.
    /// </summary>
    public class AssignedBookingRequest
    {
        public int Id { get; set; }

        public string RequestedCar { get; set; }

        public long BookingRequestId { get; set; }

        public string PickupAddress { get; set; }

        /// <summary>
        /// Each address is paired with its coordinates; keep both in step when changing one.
        /// </summary>
        public LatLng PickupLocation { get; set; }

        public string DropoffAddress { get; set; }

        public LatLng DropoffLocation { get; set; }
        
        public TorrizoDateTimeViewModel PickUpDateTime { get; set; }


        public bool BookLater { get; set; }

        /// <summary>
        /// Estimated time fro dropoff location in minutes
        /// </summary>
        public int? EstimatedTime { get; set; }


        /// <summary>
        /// Estimated distance from dropoff location in kilometers
        /// </summary>
        public decimal? EstimatedDistance { get; set; }

        public decimal? EstimatedPrice { get; set; }

        /// <summary>Time to get to pickup location in minutes</summary>
        public decimal? EstimatedPickupTime { get; set; }

        /// <summary>Distance to get to pickup location in kilometers</summary>
        public decimal? EstimatedPickupDistance { get; set; }

        public bool FixedPrice { get; set; }

        public string PickupZoneTitle { get; set; }

        public string DropoffZoneTitle { get; set; }

        public decimal? ExtraFees { get; set; }

        public decimal? Price { get; set; }
        /// <summary>
        /// The nullable addition yields null if either part is null, and then 0 is returned. For
        /// example, 12.50 with null ExtraFees gives 0, while 12.50 + 2.00 gives 14.50. Price is not
        /// included.
        /// </summary>
        public decimal TotalPrice => (EstimatedPrice + ExtraFees).GetValueOrDefault();
    }
}
