/*
 * Splits a DateTime into an invariant "yyyy-MM-dd" date string and a 24-hour "HH:mm" time string,
 * and parses the pair back.
 */
using System;
using System.Globalization;

namespace Rensaria.Services.Abstractions.Models
{
    public class TorrizoDateTimeViewModel
    {
        public string Date { get; set; }

        public string Time { get; set; }

        public static TorrizoDateTimeViewModel Now => FromDateTime(DateTime.Now);

        /// <summary>
        /// Seconds are dropped, so 14:05:59 becomes "14:05" and does not round up to the next
        /// minute.
        /// </summary>
        public static TorrizoDateTimeViewModel FromDateTime(DateTime dateTime)
        {
            return new TorrizoDateTimeViewModel
            {
                Date = dateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                Time = dateTime.ToString("HH:mm", CultureInfo.InvariantCulture)
            };
        }

        /// <summary>
        /// Throws FormatException when either string does not match the pattern; by default the
        /// text is read as UTC, and passing false reads it as local time.
        /// </summary>
        public DateTime ToDateTime(bool assumeUniversal = true)
        {
            return DateTime.ParseExact(Date + " " + Time, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture, assumeUniversal ? DateTimeStyles.AssumeUniversal : DateTimeStyles.AssumeLocal);
        }
    }
}
