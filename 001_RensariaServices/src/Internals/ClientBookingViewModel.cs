/*
 * Describes a client's booking: category, addresses and coordinates, payment method, ratings,
 * status, pickup time, notes, distance and price fields. Two values are derived from the others on
 * each read. TotalEstimatedPrice adds ExtraFees to the optional EstimatedPrice, and FinalPrice
 * copies the four price fields into a new PriceModel.
 */
using Rensaria.Services.Abstractions.Models;

namespace Rensaria.Services.Internals
{
    public class ClientBookingViewModel
    {
        public long BookingId { get; set; }
        public string TorrizoCategory { get; set; }
        public string Name { get; set; }
        public string PickupAddress { get; set; }
        public LatLng PickupLocation { get; set; }
        public string DropoffAddress { get; set; }
        public LatLng DropoffLocation { get; set; }
        public PaymentMethod PaymentMethod { get; set; } 
        public PaymentMethodExtended PaymentMethodExtended { get; set; } 
        public decimal? ClientRating { get; set; }
        public decimal? DriverRating { get; set; }
        public string ClientImageUrl { get; set; }
        public string ClientPhoneNumber { get; set; }
        public string Status { get; set; }
        public int TimeStampOfAcceptance { get; set; }

        public TorrizoDateTimeViewModel PickupDateTime { get; set; }
        
        public bool BookLater { get; set; }

        public decimal? EstimatedPrice { get; set; }

        public decimal TotalEstimatedPrice
        {
            get
            {
                // Adding to a null EstimatedPrice gives null, so null + 5 is null and the next
                // line falls back to ExtraFees alone. With 20 and 5, the total is 25.
                var total = this.EstimatedPrice + this.ExtraFees;
                return total ?? this.ExtraFees;
            }
        }

        public string Notes { get; set; }

        public double? Distance { get; set; }

        public decimal? Price { get; set; }
        public decimal ExtraFees { get; set; }

        public bool FixedPrice { get; set; }

        public string Channel { get; set; }

        /// <summary>
        /// A new PriceModel is built on every read, so changes made to it do not reach this
        /// booking.
        /// </summary>
        public PriceModel FinalPrice => new PriceModel()
        {
            ExtraFees = this.ExtraFees,
            EstimatedPrice = this.EstimatedPrice,
            Price = this.Price,
            FixedPrice = this.FixedPrice
        };
    }
}
