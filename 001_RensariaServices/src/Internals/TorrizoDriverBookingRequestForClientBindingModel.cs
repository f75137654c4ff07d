using Rensaria.Services.Abstractions.Models;

namespace Rensaria.Services.Internals
{
    /// <summary>
    /// Pickup and drop-off are TorrizoLocationViewModel here, not the bare LatLng used by the view
    /// model.
    /// </summary>
    public class TorrizoDriverBookingRequestForClientBindingModel
    {
        public TorrizoLocationViewModel PickupLocation { get; set; }
        public TorrizoLocationViewModel DropoffLocation { get; set; }
        public TorrizoBookingMode BookingMode { get; set; }
        public long TorrizoCategoryId { get; set; }
        /// <summary>
        /// Same three payment fields as UpdateBookingRequestPaymentMethod.
        /// </summary>
        public PaymentMethodExtended PaymentMethod { get; set; }
        public string StripeCardId { get; set; }
        public string PayPalClientMetadataId { get; set; }
        public TorrizoDateTimeViewModel PickUpDateTime { get; set; }
        
        public bool BookLater { get; set; }
        
        public string Notes { get; set; }
    }
}
