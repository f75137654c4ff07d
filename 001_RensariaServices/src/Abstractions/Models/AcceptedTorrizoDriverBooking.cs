/*
 * Describes one booking a driver has accepted. It pairs the pickup and dropoff addresses with
 * LatLng points and adds the payment method, both ratings, client contact, status and pickup time.
 */
using Rensaria.Services.Abstractions.Models;

namespace Rensaria.Services.Abstractions.Models
{
    public class AcceptedTorrizoDriverBooking
    {
        public int BookingId { get; set; }
        public string Name { get; set; }
        public string PickupAddress { get; set; }

        public LatLng PickupLocation { get; set; }

        public string DropoffAddress { get; set; }

        public LatLng DropoffLocation { get; set; }

        public string PaymentMethod { get; set; }

        /// <summary>
        /// Both ratings are nullable, so an unrated party stays null rather than 0.
        /// </summary>
        public decimal? ClientRating { get; set; }
        public decimal? DriverRating { get; set; }

        public string ClientImageUrl { get; set; }
        public string ClientPhoneNumber { get; set; }


        public string Status { get; set; }

        /// <summary>
        /// TimeStampOfAcceptance is a plain int, and no unit or epoch is set here.
        /// </summary>
        public int TimeStampOfAcceptance { get; set; }

        public TorrizoDateTimeViewModel PickupDateTime { get; set; }

        public bool BookLater { get; set; }

}
}
