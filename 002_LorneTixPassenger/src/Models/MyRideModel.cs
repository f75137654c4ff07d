using System;
using Rensaria.Services.Abstractions.Models;
using Xamarin.Forms;

namespace LorneTix.Passenger.Models
{
    /// <summary>
    /// A completed ride as the ride list and the receipt show it.
    /// </summary>
    public class MyRideModel
    {
        public long Id { get; set; }

        public TorrizoBookingStatus Status { get; set; }

        public string DriverName { get; set; }

        public string DriverImageUrl { get; set; }

        public string DriverCarType { get; set; }

        public string DriverCarCategoryName { get; set; }

        public string DriverCarCategoryDescription { get; set; }

        public string Price { get; set; }

        public string RideImageLowUrl { get; set; }

        public string RideImageHighUrl { get; set; }

        public string PickupAddress { get; set; }

        public string DropoffAddress { get; set; }

        public DateTime? DropoffDateTime { get; set; }

        /// <summary>
        /// The date the ride is listed under: its drop-off time.
        /// </summary>
        public DateTime? DateTime => DropoffDateTime;

        public string PaymentMethod { get; set; }

        public ImageSource RideImageSource { get; set; }
    }
}
