/*
 * Summarizes a ride for rating: the person, car, pickup and dropoff times, status, price, both
 * locations, an image link, a return link and a payment id. Rating and Price are held as
 * preformatted strings rather than numbers, so no arithmetic is done on them here.
 */
using System;

namespace Rensaria.Services.Abstractions.Models
{
    public class ClientRatingViewModel
    {
        public string UserId { get; set; }

        public long DriverBookingId { get; set; }

        public long BookingRequestId { get; set; }

        public string Name { get; set; }

        public string Photo { get; set; }

        public string Rating { get; set; }

        public string RegistrationNo { get; set; }

        public string CarDescription { get; set; }

        public DateTime? PickupDateTime { get; set; }

        public DateTime? DropoffDateTime { get; set; }

        /// <summary>
        /// Uses the dropoff time when it is set and falls back to the pickup time; it is null only
        /// when both are null.
        /// </summary>
        public DateTime? DisplayDate => DropoffDateTime ?? PickupDateTime;

        public string Status { get; set; }

        public string Price { get; set; }

        public TorrizoLocationViewModel PickupLocation { get; set; }

        public TorrizoLocationViewModel DropoffLocation { get; set; }

        public string RideImageUrl { get; set; }

        public string ReturnUrl { get; set; }

        public string PaymentIdentId { get; set; }
    }
}
