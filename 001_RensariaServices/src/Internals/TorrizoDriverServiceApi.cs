/*
 * Data shapes for booking offers, food deliveries, position and availability updates, car
 * inspections, ride completion, pricing tables, statistics and job history. Two static converters
 * turn plain booking models into food models: they parse the booking's Notes JSON text into
 * FoodRequestNotes and copy every other field across unchanged. The booking models expose
 * FinalPrice, which builds a fresh PriceModel from their four price fields on each read. Apart
 * from these members and TotalEstimatedPrice, the properties are plain get/set values with no
 * shared state.
 */
using Rensaria.Services.Abstractions.Models;
using Refit;
using System;
using System.Collections.Generic;

namespace Rensaria.Services.Internals
{
    /// <summary>
    /// Booking shape whose Notes is a parsed FoodRequestNotes object rather than text.
    /// FromClientBookingViewModel fills it from a ClientBookingViewModel.
    /// </summary>
    public class UpcomingFoodDeliveryViewModel
    {
        #region < Food App specific >

        /// <summary>
        /// Adding a null EstimatedPrice to ExtraFees gives null under lifted decimal arithmetic, so
        /// the ?? falls back to ExtraFees alone. For example, EstimatedPrice 12.50 with ExtraFees 2
        /// gives 14.50, while a null EstimatedPrice with ExtraFees 2 gives 2. Price is not part of
        /// this total.
        /// </summary>
        public decimal TotalEstimatedPrice
        {
            get
            {
                return (EstimatedPrice + ExtraFees) ?? ExtraFees;
            }
        }

        /// <summary>
        /// A new PriceModel is built on every read, and its fields are value types, so changing the
        /// returned object leaves this booking untouched.
        /// </summary>
        public PriceModel FinalPrice => new PriceModel
        {
            ExtraFees = ExtraFees,
            EstimatedPrice = EstimatedPrice,
            Price = Price,
            FixedPrice = FixedPrice
        };

        /// <summary>
        /// The source Notes must be JSON text, which JsonConvert parses into FoodRequestNotes.
        /// Invalid JSON makes it throw, so the whole conversion fails and no object is returned.
        /// Each of the other 22 properties is assigned from the like-named source property, so
        /// every settable property here receives a value.
        /// </summary>
        public static UpcomingFoodDeliveryViewModel FromClientBookingViewModel(ClientBookingViewModel upcomingBooking)
        {
            return new UpcomingFoodDeliveryViewModel
            {
                Notes = Newtonsoft.Json.JsonConvert.DeserializeObject<FoodRequestNotes>(upcomingBooking.Notes),
                PickupLocation = upcomingBooking.PickupLocation,
                DropoffAddress = upcomingBooking.DropoffAddress,
                DropoffLocation = upcomingBooking.DropoffLocation,
                EstimatedPrice = upcomingBooking.EstimatedPrice,
                BookLater = upcomingBooking.BookLater,
                Price = upcomingBooking.Price,
                ClientImageUrl = upcomingBooking.ClientImageUrl,
                Status = upcomingBooking.Status,
                PaymentMethod = upcomingBooking.PaymentMethod,
                Distance = upcomingBooking.Distance,
                Name = upcomingBooking.Name,
                BookingId = upcomingBooking.BookingId,
                PickupAddress = upcomingBooking.PickupAddress,
                ClientPhoneNumber = upcomingBooking.ClientPhoneNumber,
                TimeStampOfAcceptance = upcomingBooking.TimeStampOfAcceptance,
                FixedPrice = upcomingBooking.FixedPrice,
                DriverRating = upcomingBooking.DriverRating,
                ExtraFees = upcomingBooking.ExtraFees,
                ClientRating = upcomingBooking.ClientRating,
                PickupDateTime = upcomingBooking.PickupDateTime,
                Channel = upcomingBooking.Channel,
                PaymentMethodExtended = upcomingBooking.PaymentMethodExtended
            };
        }

        #endregion

        public long BookingId { get; set; }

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

        /// <summary>
        /// When this is null, TotalEstimatedPrice reduces to ExtraFees.
        /// </summary>
        public decimal? EstimatedPrice { get; set; }

        public FoodRequestNotes Notes { get; set; }

        public double? Distance { get; set; }

        public decimal? Price { get; set; }

        /// <summary>
        /// This is not nullable, so it defaults to 0 and is always part of TotalEstimatedPrice.
        /// </summary>
        public decimal ExtraFees { get; set; }

        public bool FixedPrice { get; set; }

        public string Channel { get; set; }
    }

    /// <summary>
    /// Snapshot of a booking's four price fields, produced by each FinalPrice getter.
    /// EstimatedPrice and Price may be null, while ExtraFees defaults to 0.
    /// </summary>
    public class PriceModel
    {
        public decimal? EstimatedPrice { get; set; }
        public decimal? Price { get; set; }
        public decimal ExtraFees { get; set; }
        public bool FixedPrice { get; set; }
    }

    /// <summary>
    /// Booking offer that carries both AssignedBookingId and BookingId and keeps Notes as raw text.
    /// FromUndecidedBooking turns it into an UndecidedFoodViewModel.
    /// </summary>
    public class UndecidedBookingViewModel
    {
        public long AssignedBookingId { get; set; }
        public long BookingId { get; set; }

        public PriceModel FinalPrice => new PriceModel
        {
            ExtraFees = ExtraFees,
            EstimatedPrice = EstimatedPrice,
            Price = Price,
            FixedPrice = FixedPrice
        };

        public string Name { get; set; }

        public string PickupAddress { get; set; }

        public LatLng PickupLocation { get; set; }

        public string DropoffAddress { get; set; }

        public LatLng DropoffLocation { get; set; }

        public PaymentMethod PaymentMethod { get; set; }

        public decimal? ClientRating { get; set; }

        public decimal? DriverRating { get; set; }

        public string ClientImageUrl { get; set; }

        public string ClientPhoneNumber { get; set; }

        public string Status { get; set; }

        public int TimeStampOfAcceptance { get; set; }

        public TorrizoDateTimeViewModel PickupDateTime { get; set; }

        public bool BookLater { get; set; }

        public decimal? EstimatedPrice { get; set; }

        /// <summary>
        /// Raw text that FromUndecidedBooking parses as JSON for FoodRequestNotes.
        /// </summary>
        public string Notes { get; set; }

        public decimal? Price { get; set; }

        public decimal ExtraFees { get; set; }

        public bool FixedPrice { get; set; }

        public string TorrizoCategory { get; set; }
    }

    /// <summary>
    /// Has the same fields as UndecidedBookingViewModel, except that Notes holds the parsed
    /// FoodRequestNotes.
    /// </summary>
    public class UndecidedFoodViewModel
    {
        public long AssignedBookingId { get; set; }
        public long BookingId { get; set; }

        public PriceModel FinalPrice => new PriceModel
        {
            ExtraFees = ExtraFees,
            EstimatedPrice = EstimatedPrice,
            Price = Price,
            FixedPrice = FixedPrice
        };

        public string Name { get; set; }


        public string PickupAddress { get; set; }

        public LatLng PickupLocation { get; set; }

        public string DropoffAddress { get; set; }

        public LatLng DropoffLocation { get; set; }

        public PaymentMethod PaymentMethod { get; set; }

        public decimal? ClientRating { get; set; }

        public decimal? DriverRating { get; set; }

        public string ClientImageUrl { get; set; }

        public string ClientPhoneNumber { get; set; }

        public string Status { get; set; }

        public int TimeStampOfAcceptance { get; set; }

        public TorrizoDateTimeViewModel PickupDateTime { get; set; }

        public bool BookLater { get; set; }

        public decimal? EstimatedPrice { get; set; }

        public FoodRequestNotes Notes { get; set; }

        public decimal? Price { get; set; }

        public decimal ExtraFees { get; set; }

        public bool FixedPrice { get; set; }

        public string TorrizoCategory { get; set; }

        /// <summary>
        /// Copies the 21 other properties one to one and parses Notes with JsonConvert. Invalid
        /// JSON in Notes throws, so no partly filled object comes back.
        /// </summary>
        public static UndecidedFoodViewModel FromUndecidedBooking(UndecidedBookingViewModel undecidedJob)
        {
            return new UndecidedFoodViewModel
            {
                PickupLocation = undecidedJob.PickupLocation,
                DropoffAddress = undecidedJob.DropoffAddress,
                DropoffLocation = undecidedJob.DropoffLocation,
                Notes = Newtonsoft.Json.JsonConvert.DeserializeObject<FoodRequestNotes>(undecidedJob.Notes),
                EstimatedPrice = undecidedJob.EstimatedPrice,
                FixedPrice = undecidedJob.FixedPrice,
                AssignedBookingId = undecidedJob.AssignedBookingId,
                BookLater = undecidedJob.BookLater,
                BookingId = undecidedJob.BookingId,
                TorrizoCategory = undecidedJob.TorrizoCategory,
                ClientImageUrl = undecidedJob.ClientImageUrl,
                ClientPhoneNumber = undecidedJob.ClientPhoneNumber,
                ClientRating = undecidedJob.ClientRating,
                DriverRating = undecidedJob.DriverRating,
                ExtraFees = undecidedJob.ExtraFees,
                Name = undecidedJob.Name,
                PaymentMethod = undecidedJob.PaymentMethod,
                PickupAddress = undecidedJob.PickupAddress,
                PickupDateTime = undecidedJob.PickupDateTime,
                Price = undecidedJob.Price,
                Status = undecidedJob.Status,
                TimeStampOfAcceptance = undecidedJob.TimeStampOfAcceptance
            };
        }
    }

    /// <summary>
    /// Target of the Notes parsing in both converters. OrderId is a long, so a non-numeric value
    /// under that key makes the parse fail.
    /// </summary>
    public class FoodRequestNotes
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public long OrderId { get; set; }

        public string Notes { get; set; }

        public string Phone { get; set; }
    }

    /// <summary>
    /// An availability flag sent with a TaskId, a position, bearing text and a timestamp.
    /// </summary>
    public class UpdateAvailabilityBindingModel
    {
        public long TaskId { get; set; }
        public bool Available { get; set; }
        public LatLng Position { get; set; }
        public string BearingInfo { get; set; }
        /// <summary>
        /// This is not nullable, so an unset value is DateTime.MinValue rather than null.
        /// </summary>
        public DateTime Timestamp { get; set; }
    }

    /// <summary>
    /// BookingId is nullable here, so a position can be sent without any booking, together with the
    /// AppLaunch flag.
    /// </summary>
    public class UpdateLastKnownLocationBindingModel
    {
        public long? BookingId { get; set; }

        public LatLng Position { get; set; }

        public string BearingInfo { get; set; }

        public DateTime Timestamp { get; set; }

        public bool AppLaunch { get; set; }
    }

    public class CancelTorrizoViewModel
    {
        public int BookingId { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// The ids here are int rather than the long used on the booking models, so they cannot hold
    /// values above int.MaxValue.
    /// </summary>
    public class CancelledJobViewModel
    {
        public int AssignedTorrizoBookingRequestId { get; set; }

        public int BookingRequestId { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Fuel and CashAmount are decimals and Kilometers is an int. PostponeImagesUpload is only a
    /// flag; no image data travels in this model.
    /// </summary>
    public class CarInspectionBindingModel
    {
        public long CarInspectionId { get; set; }

        public decimal Fuel { get; set; }

        public int Kilometers { get; set; }

        public string Comments { get; set; }

        public bool PostponeImagesUpload { get; set; }

        public LatLng Location { get; set; }

        public decimal CashAmount { get; set; }
    }

    /// <summary>
    /// Points travels as a single string, with ForceUpdate as a separate flag.
    /// </summary>
    public class UpdateRideDataBindingModel
    {
        public long BookingId { get; set; }

        public string Points { get; set; }

        public bool ForceUpdate { get; set; }
    }

    /// <summary>
    /// Four stages (arriving, arrived, pickup and dropoff) each pair a LatLng with a nullable
    /// DateTime, so a stage's time can stay null. Price and ExtraFees are nullable here, unlike
    /// ExtraFees on the booking models, which defaults to 0.
    /// </summary>
    public class ClientDropoffBindingModel
    {
        public long BookingId { get; set; }

        public string BookingToken { get; set; }

        public LatLng ArrivingLatLng { get; set; }

        public DateTime? ArrivingDateTime { get; set; }

        public LatLng ArrivedLatLng { get; set; }

        public DateTime? ArrivedDateTime { get; set; }

        public LatLng PickupLatLng { get; set; }

        public DateTime? PickupDateTime { get; set; }

        public LatLng DropoffLatLng { get; set; }

        public DateTime? DropoffDateTime { get; set; }

        public string Points { get; set; }

        public decimal? Price { get; set; }

        public decimal? ExtraFees { get; set; }
    }

    /// <summary>
    /// One fleet location with its zones and two price lists: a flat Price per from/to zone pair,
    /// and fare components per service family. Areas are kept as WKT strings and are not parsed in
    /// these models.
    /// </summary>
    public class PricingDataViewModel
    {
        public class FleetLocationViewModel
        {
            public long Id { get; set; }

            public string Name { get; set; }

            public string LocalizedName { get; set; }

            public string MapLocationWKT { get; set; }

            public string AreaWKT { get; set; }
        }

        public class ZoneViewModel
        {
            public long Id { get; set; }

            public long FleetLocationId { get; set; }

            public string AreaWKT { get; set; }
        }

        /// <summary>
        /// Each row gives one Price for a CarServiceFamilyId and a FromZoneId/ToZoneId pair. The
        /// ids are plain longs, and nothing in these types links them to Zones entries.
        /// </summary>
        public class TransferServicePriceListViewModel
        {
            public long FleetLocationId { get; set; }

            public long CarServiceFamilyId { get; set; }

            public long FromZoneId { get; set; }

            public long ToZoneId { get; set; }

            public decimal Price { get; set; }
        }

        /// <summary>
        /// Fare components for one CarServiceFamilyId: a base fare, a minimum fare, and rates per
        /// minute and per kilometer.
        /// </summary>
        public class TorrizoServicePriceListViewModel
        {
            public long FleetLocationId { get; set; }

            public long CarServiceFamilyId { get; set; }

            public decimal BaseFare { get; set; }

            public decimal MinimumFare { get; set; }

            public decimal FarePerMinute { get; set; }

            public decimal FarePerKilometer { get; set; }
        }

        public FleetLocationViewModel FleetLocation { get; set; }

        public List<ZoneViewModel> Zones { get; set; }

        public List<TransferServicePriceListViewModel> TransferServicePriceList { get; set; }

        public List<TorrizoServicePriceListViewModel> TorrizoServicePriceList { get; set; }
    }

    /// <summary>
    /// Ratings and earnings figures. Call counts, earnings and averages are strings, so they arrive
    /// already formatted, while the per-day series are arrays.
    /// </summary>
    public class StatisticsViewModel
    {
        public class RatingsViewModel
        {
            public class DriverViewModel
            {
                public decimal CurrentRating { get; set; }

                public int LifeTimeTrips { get; set; }

                public string AcceptedCalls { get; set; }

                public string RejectedCalls { get; set; }

                public string ExpiredCalls { get; set; }

                public int[] PerRaitngIndex { get; set; }
            }

            public class DeliveriesViewModel
            {
                public int NumberOfDeliveries { get; set; }

                public int AcceptedJobs { get; set; }

                public int RejectedJobs { get; set; }

                public string AvgJobCompletion { get; set; }

                public int[] PerRaitngIndex { get; set; }
            }

            public DriverViewModel Driver { get; set; }

            public DeliveriesViewModel Deliveries { get; set; }
        }

        /// <summary>
        /// Week, NextWeekId and PrevWeekId are strings, so moving between weeks passes those ids
        /// through as given.
        /// </summary>
        public class EarningsViewModel
        {
            public string CurrencyFormat { get; set; }

            public string Earnings { get; set; }

            public decimal HoursOnline { get; set; }

            public int TripsCompleted { get; set; }

            public string AvgEarningsPerRide { get; set; }

            public string Week { get; set; }

            public string NextWeekId { get; set; }

            public string PrevWeekId { get; set; }

            public decimal[] PerDay { get; set; }

            public int[] TripsPerDay { get; set; }

            public decimal[] AverageEarningsPerRidePerDay { get; set; }
        }

        public RatingsViewModel Ratings { get; set; }

        public EarningsViewModel Earnings { get; set; }
    }

    /// <summary>
    /// Fare and Earnings are text, and Status is a TorrizoBookingStatus. PaymentMethod has the
    /// PaymentMethodExtended type rather than PaymentMethod.
    /// </summary>
    public class JobHistoryViewModel
    {
        public string UId { get; set; }

        public string Type { get; set; }

        public TorrizoDateTimeViewModel PickupDateTime { get; set; }

        public TorrizoLocationViewModel PickupLocation { get; set; }

        public TorrizoDateTimeViewModel DropoffDateTime { get; set; }

        public TorrizoLocationViewModel DropoffLocation { get; set; }

        public string Fare { get; set; }

        public string Earnings { get; set; }

        public string CarInfo { get; set; }

        public string ImageUrl { get; set; }

        public TorrizoBookingStatus Status { get; set; }

        public string RegistrationNo { get; set; }

        public string FirstName { get; set; }

        public PaymentMethodExtended PaymentMethod { get; set; }

        public double? Distance { get; set; }
    }

    /// <summary>
    /// Every field is nullable, so any of the booking id, age, sex, departure date and passport id
    /// can be left out.
    /// </summary>
    public class ClientDataViewModel
    {
        public long? TorrizoBookingId { get; set; }

        public int? Age { get; set; }

        public string Sex { get; set; }

        public DateTime? DepartureDate { get; set; }

        public string PassportId { get; set; }
    }

    /// <summary>
    /// Position and bearing for one booking, with no timestamp, unlike
    /// UpdateLastKnownLocationBindingModel.
    /// </summary>
    public class UpdateTorrizoBookingTrackingBindingModel
    {
        public long BookingId { get; set; }

        public LatLng Position { get; set; }

        public string BearingInfo { get; set; }
    }
}
