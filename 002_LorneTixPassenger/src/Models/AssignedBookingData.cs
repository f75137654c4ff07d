using Rensaria.Services.Abstractions.Models;

namespace LorneTix.Passenger.Models
{
    /// <summary>
    /// The driver booking the passenger is in, as the assignment notification and the client
    /// status carry it, completed from the booking status.
    /// </summary>
    public class AssignedBookingData
    {
        public string UserId { get; set; }

        public long DriverBookingId { get; set; }

        public long BookingRequestId { get; set; }

        public string Name { get; set; }

        public string Photo { get; set; }

        public string Rating { get; set; }

        public string CarDescription { get; set; }

        public string RegistrationNo { get; set; }

        public string DriverPhoneNumber { get; set; }

        public long RequestedTorrizoCategoryId { get; set; }

        /// <summary>
        /// Null until the dispatcher has chosen the car's category, which may differ from the
        /// requested one.
        /// </summary>
        public long? DispatchedTorrizoCategoryId { get; set; }

        public bool UserHasAcceptedTorrizoCategoryPromotedCar { get; set; }

        public PaymentMethodExtended PaymentMethod { get; set; }

        public string StripeCardId { get; set; }

        public string PayPalClientMetadataId { get; set; }

        public decimal? EstimatedPrice { get; set; }

        public bool BookLater { get; set; }

        public string Notes { get; set; }

        public TorrizoLocationViewModel PickupLocation { get; set; }

        public TorrizoLocationViewModel DropoffLocation { get; set; }

        /// <summary>
        /// Routes fetched once per booking and reused by every later driver update.
        /// </summary>
        public GoogleMapsDirections DirectionsToPickup { get; set; }

        public GoogleMapsDirections DirectionsToDropoff { get; set; }
    }
}
