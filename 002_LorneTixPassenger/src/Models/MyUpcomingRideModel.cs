/*
 * Holds one scheduled ride for display. Only Notes raises change notifications, so editing notes
 * refreshes the bound row, while changes to any other property after binding leave the view
 * unchanged.
 */
using System;
using Prism.Mvvm;
using Rensaria.Services.Abstractions.Models;
using Xamarin.Forms;

namespace LorneTix.Passenger.Models
{
    /// <summary>
    /// A scheduled ride as the upcoming list shows it. Notes can be edited from the list, so they
    /// notify.
    /// </summary>
    public class MyUpcomingRideModel : BindableBase
    {
        /// <summary>
        /// SetProperty raises PropertyChanged only when the new text differs.
        /// </summary>
        private string _notes;

        public long Id { get; set; }

        public long BookingRequestId { get; set; }

        public string Notes
        {
            get => _notes;
            set => SetProperty(ref _notes, value);
        }

        /// <summary>
        /// Not nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime PickupDateTime { get; set; }

        public TorrizoLocationViewModel PickupLocation { get; set; }

        public TorrizoLocationViewModel DropoffLocation { get; set; }

        public string DriverImageUrl { get; set; }

        public string RideImageLowUrl { get; set; }

        public string RideImageHighUrl { get; set; }

        public string TorrizoCategory { get; set; }

        public bool IsPaid { get; set; }

        /// <summary>
        /// A decimal here, where MyRideModel keeps a preformatted string.
        /// </summary>
        public decimal Price { get; set; }

        public decimal EstimatedPrice { get; set; }

        public decimal ExtraFees { get; set; }

        public string DriverName { get; set; }

        public string DriverCarTypeMake { get; set; }

        public string DriverCarTypeModel { get; set; }

        public string DriverCarCategoryName { get; set; }

        public string DriverCarCategoryDescription { get; set; }

        public string DriverCarLicenseNumber { get; set; }

        /// <summary>
        /// Kept beside the URLs; nothing here derives it from RideImageLowUrl or RideImageHighUrl.
        /// </summary>
        public ImageSource RideImageSource { get; set; }
    }
}
