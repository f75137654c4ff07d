/*
 * Describes a Torrizo booking in full: timestamps, addresses and coordinates, status, price with
 * currency, distance and duration, ride and driver details, payment method with an optional Stripe
 * card id, and fare settings. Price, the ratings and the fare fields are strings, not numbers, so
 * they must be parsed before any arithmetic.
 */
using Rensaria.Services.Abstractions.Models;
using System;

namespace Rensaria.Services.Internals
{
    public class TorrizoBookingViewModel
    {
        public long TransferBookingRequestId { get; set; }

        /// <summary>
        /// The created, pickup and drop-off times are all nullable, so any of them may be missing.
        /// </summary>
        public DateTime? Created { get; set; }

        public DateTime? PickupDateTime { get; set; }

        public DateTime? DropoffDateTime { get; set; }

        public string PickupAddress { get; set; }

        public string DropoffAddress { get; set; }

        public TorrizoBookingStatus Status { get; set; }

        public string Price { get; set; }

        public string Currency { get; set; }

        public double? Distance { get; set; }

        /// <summary>
        /// Duration is in whole seconds and, like Distance, may be null.
        /// </summary>
        public int? DurationInSeconds { get; set; }

        public string RideImageLowUrl { get; set; }

        public string RideImageHighUrl { get; set; }

        public string RideRating { get; set; }

        public string DriverName { get; set; }

        public string DriverImageUrl { get; set; }

        public string DriverRating { get; set; }

        public string DriverCarRegistrationNo { get; set; }

        public string DriverCarType { get; set; }

        public string DriverCarImageUrl { get; set; }

        public string DriverCarCategoryName { get; set; }

        public string DriverCarCategoryDescription { get; set; }

        public PaymentMethodExtended PaymentMethod { get; set; }

        public string StripeCardId { get; set; }

        public string BaseFare { get; set; }

        public string MinimumFare { get; set; }

        public string FarePerMinute { get; set; }

        public string FarePerKilometer { get; set; }

        public LatLng PickupLocation { get; set; }

        public LatLng DropoffLocation { get; set; }
    }
}
