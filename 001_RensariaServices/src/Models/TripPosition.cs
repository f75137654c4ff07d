/*
 * Holds one position sample: latitude, longitude, altitude, accuracy for both, heading, speed, and
 * a time that keeps its offset.
 */
using System;

namespace Rensaria.Services.Models
{
    public class TripPosition
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double AltitudeAccuracy { get; set; }
        public double Accuracy { get; set; }
        public double Heading { get; set; }
        public double Speed { get; set; }
        public DateTimeOffset DateTime { get; set; }
    }
}
