/*
 * Sets the payment method for a booking, with an optional Stripe card id and PayPal client
 * metadata id.
 */
using Rensaria.Services.Abstractions.Models;

namespace Rensaria.Services.Models
{
    public class UpdateBookingRequestPaymentMethod
    {
        public long BookingId { get; set; }

        public PaymentMethodExtended PaymentMethod { get; set; }
        
        public string StripeCardId { get; set; }
        
        public string PayPalClientMetadataId { get; set; }
    }
}
