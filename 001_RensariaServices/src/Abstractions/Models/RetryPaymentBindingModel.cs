/*
 * Requests a new payment attempt for a booking, carrying the chosen method, the card or PayPal
 * identifiers, and a flag for a 3D Secure check.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class RetryPaymentBindingModel
    {
        public long BookingId { get; set; }
        public PaymentMethodExtended PaymentMethod { get; set; }
        public string StripeCardId { get; set; }
        public string PayPalClientMetadataId { get; set; }
        public string PaymentIdentId { get; set; }
        public bool Check3DSecure { get; set; }
    }
}
