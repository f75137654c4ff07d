/*
 * Lists driver locations. Each entry holds the last known position, the time it was recorded, and
 * a busy flag.
 */
using System;

namespace Rensaria.Services.Models
{
    public class DriverStatusViewModel
    {
        public DriverLocation[] DriverLocations { get; set; }
    }

    public class DriverLocation
    {
        /// <summary>
        /// This Location type comes from the Abstractions models namespace.
        /// </summary>
        public Abstractions.Models.Location LastKnownLocation { get; set; }
        public bool Busy { get; set; }
        public DateTime LastKnownTimeStamp { get; set; }
    }
}
