using System;

namespace Rensaria.Services.Internals
{
    /// <summary>
    /// A notification kept by the server for a device; its fields carry the keys of
    /// Notifications.Key.
    /// </summary>
    public class PendingNotificationViewModel
    {
        public string Type { get; set; }

        /// <summary>
        /// The payload as a JSON string, as in a push.
        /// </summary>
        public string Data { get; set; }

        public string TorrizoEnv { get; set; }

        public DateTime ServerTimestamp { get; set; }

        public DateTime? ExpirationTimeStamp { get; set; }
    }
}
