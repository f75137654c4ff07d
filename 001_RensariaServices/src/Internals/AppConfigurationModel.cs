namespace Rensaria.Services.Internals
{
    /// <summary>
    /// These are the app settings that are related to the current Facility deployed.
    /// are impacting the App UI and UI experience.
    /// </summary>
    public class AppConfigurationModelAuthorized
    {
        public bool AllowCashAtFirstRide { get; set; }

        public bool AllowElectronicPayments { get; set; }

        public bool AskAgeAtRegistration { get; set; }

        public bool AskDepartureDateAtRegistration { get; set; }

        public bool AskSexAtRegistration { get; set; }

        public bool AskPassportId { get; set; }

        public int ClientBookingCancelationPeriodInMinutes { get; set; }

        public decimal ClientBookingCancelationFee { get; set; }

        public decimal DriverBookingCancelationFeeForClientNoShow { get; set; }

        /// <summary>
        /// A percentage, unlike the flat fee above.
        /// </summary>
        public decimal DriverBookingCancelationBookLaterPercentageForClientNoShow { get; set; }

        /// <summary>
        /// Separate no-show waiting periods for immediate and scheduled bookings.
        /// </summary>
        public int DriverBookingCancelationPeriodInMinutesForClientNoShowNow { get; set; }

        public int DriverBookingCancelationPeriodInMinutesForClientNoShowLater { get; set; }

        /// <summary>
        /// what is the fee client should pay for cancelling a book later order!?
        /// </summary>
        public decimal ClientBookingCancelationFeeForBookLater { get; set; }

        /// <summary>
        /// how long can the client leave a book later order without being fined!?
        /// </summary>
        public int ClientBookingCancelationPeriodInMinutesForBookLater { get; set; }

        public bool CollectPassports { get; set; }

        public decimal MaximumExtraFees { get; set; }

        public decimal MaximumCost { get; set; }

        public bool ShowPriceOnClients { get; set; }

        public string PriceExplanation { get; set; }

        /// <summary>
        /// Stays 18 when the response has no such key.
        /// </summary>
        public int FilterOutOrdersOlderThanHours { get; set; } = 18;
    }

    /// <summary>
    /// These are the app settings that are related to the current Facility deployed.
    /// are impacting the App UI and UI experience.
    /// </summary>
    public class AppConfigurationModelUnAuthorized
    {
        public bool AskAgeAtRegistration { get; set; }

        public bool AskDepartureDateAtRegistration { get; set; }

        public bool AskSexAtRegistration { get; set; }

        public bool AskPassportId { get; set; }
    }
}
