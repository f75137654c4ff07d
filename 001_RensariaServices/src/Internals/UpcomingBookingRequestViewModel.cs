/*
 * Describes an upcoming booking. It has both a booking id and a booking request id, plus pickup
 * time and locations, images, category, paid state, prices, driver and car details, extra fees and
 * notes. Price and EstimatedPrice here are plain decimals, not nullable ones.
 */
using Rensaria.Services.Abstractions.Models;
using System;

namespace Rensaria.Services.Internals
{
    public class UpcomingBookingRequestViewModel
    {
        public long BookingId { get; set; }

        public long BookingRequestId { get; set; }

        /// <summary>
        /// A plain DateTime, not the TorrizoDateTimeViewModel used in booking requests.
        /// </summary>
        public DateTime PickupDateTime { get; set; }

        public TorrizoLocationViewModel PickupLocation { get; set; }

        public TorrizoLocationViewModel DropoffLocation { get; set; }

        public string DriverImageUrl { get; set; }

        public string RideImageLowUrl { get; set; }

        public string RideImageHighUrl { get; set; }

        public string TorrizoCategory { get; set; }

        public bool IsPaid { get; set; } 

        public decimal Price { get; set; } 

        public decimal EstimatedPrice { get; set; }

        public bool FixedPrice { get; set; } 
        public string DriverName { get; set; } 

        public string DriverCarTypeMake { get; set; } 

        public string DriverCarTypeModel { get; set; }

        public string DriverCarCategoryName { get; set; } 

        public string DriverCarCategoryDescription { get; set; } 

        public string DriverCarLicenseNumber { get; set; }

        /// <summary>
        /// Kept separate from Price and EstimatedPrice; no total is computed in this class.
        /// </summary>
        public decimal ExtraFees { get; set; }

        public string Notes { get; set; }
    }
}
