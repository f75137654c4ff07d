/*
 * Snapshot of a booking as the rider sees it: driver identity and contact, car, live position and
 * bearing, trip duration and distance, payment method and its ids, price estimate and notes.
 */
using System;
using Newtonsoft.Json;

namespace Rensaria.Services.Abstractions.Models
{
    /// <summary>
    /// Status is kept for older clients; TorrizoBookingStatus is the typed replacement.
    /// </summary>
    public class TorrizoDriverBookingStatusViewModel
    {
        public string Name { get; set; }

        public string Photo { get; set; }

        public string PhoneNumber { get; set; }
        
        /// <summary>
        /// The requested and dispatched category ids are separate fields, so the category asked for
        /// and the one sent are both kept, together with whether the user accepted the promoted
        /// car.
        /// </summary>
        public long RequestedTorrizoCategoryId { get; set; }
        public long DispatchedTorrizoCategoryId { get; set; }
        public bool UserHasAcceptedTorrizoCategoryPromotedCar { get; set; }
        public string RegistrationNo { get; set; }
        public string CarDescription { get; set; }

        public string Rating { get; set; }

        public LatLng DriverPosition { get; set; }

        /// <summary>
        /// Still deserialized, but newer code should read TorrizoBookingStatus instead.
        /// </summary>
        [Obsolete] public string Status { get; set; }
        public TorrizoBookingStatus TorrizoBookingStatus { get; set; }

        public string BearingInfo { get; set; }

        /// <summary>
        /// Duration and Distance are nullable, so either can be missing without a zero standing in
        /// for it.
        /// </summary>
        public TimeSpan? Duration { get; set; }

        public double? Distance { get; set; }

        public string RideImageUrl { get; set; }

        public PaymentMethodExtended PaymentMethod { get; set; }

        public string StripeCardId { get; set; }

        public string PayPalClientMetadataId { get; set; }

        public bool BookLater { get; set; }

        /// <summary>
        /// Nullable, so a booking can carry no price estimate at all.
        /// </summary>
        public decimal? EstimatedPrice { get; set; }

        public string Notes { get; set; }
    }
}
