/*
 * Groups string constants for push notifications: notification kinds, environment names and
 * payload keys. Each value is a const, so other assemblies compile the text into themselves and
 * must be rebuilt when a value changes.
 */
namespace Rensaria.Services
{
    public static class Notifications
    {
        /// <summary>
        /// Notification kinds. Each value equals its member name, and matching is by exact text.
        /// </summary>
        public static class Type
        {
            public const string BlockedDriver = "BlockedDriver";
            public const string AssignedBookingRequest = "AssignedBookingRequest";
            public const string ClientLastKnownLocation = "ClientLastKnownLocation";
            public const string CanceledTorrizoBookingRequest = "CanceledTorrizoBookingRequest";
            public const string PromoMessage = "PromoMessage";
            public const string BlockedClient = "BlockedClient";
            public const string DeletedClient = "DeletedClient";
            public const string CanceledTorrizoBookingRequestNoAvailableDrivers = "CanceledTorrizoBookingRequestNoAvailableDrivers";
            public const string DriverArriving = "DriverArriving";
            public const string DriverArrived = "DriverArrived";
            public const string StartJourney = "StartJourney";
            public const string CancelledByDriverNoClient = "CancelledByDriverNoClient";
            public const string TextMessage = "TextMessage";
            public const string CancelledByDispatch = "CancelledByDispatch";
            public const string CanceledTorrizoBooking = "CanceledTorrizoBooking";
            public const string PaymentFailedWaitingForClientPayment = "PaymentFailedWaitingForClientPayment";
            public const string ChangedDriver = "ChangedDriver";
            public const string AssignedTorrizoDriverBooking = "AssignedTorrizoDriverBooking";
            public const string CompletedTorrizoBooking = "CompletedTorrizoBooking";
        }

        /// <summary>
        /// Environment names; comparisons against them with == are case-sensitive.
        /// </summary>
        public static class Environment
        {
            public const string InternalTesting = "InternalTesting";
            public const string Development = "Development";
            public const string Testing = "Testing";
            public const string Staging = "Staging";
            public const string Production = "Production";
        }

        /// <summary>
        /// Payload keys, naming fields such as the notification type, its data and an expiration
        /// timestamp.
        /// </summary>
        public static class Key
        {
            /// <summary>
            /// The key text is TorrizoEnv, not the member name, so code that reads the payload must
            /// look up this exact string.
            /// </summary>
            public const string TorrizoEnvironment = "TorrizoEnv";
            public const string ServerTimestamp = "ServerTimestamp";
            public const string Type = "Type";
            public const string Data = "Data";
            public const string ExpirationTimeStamp = "ExpirationTimeStamp";
        }
    }
}
