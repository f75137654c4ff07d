/*
 * Encodes and decodes position lists in the polyline text format, in two variants. The plain
 * variant stores latitude and longitude pairs. The timed variant starts with "V2=>" and adds a UTC
 * tick timestamp and an accuracy to each point. Coordinates are scaled by 100000 and truncated,
 * and each value except accuracy is stored as a difference from the previous point.
 * EncodeSignedNumber zig-zags each value, and EncodeNumber writes it as 5-bit chunks offset by 63.
 * The decoders read the chunks back in the same order and keep running sums. A PreserveAttribute
 * is declared in its own namespace.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Google.Maps.Geocoding;
using Refit;
using Location = Rensaria.Services.Abstractions.Models.Location;

namespace Rensaria.Services.RefitInternalGenerated
{
    /// <summary>
    /// A marker attribute with two public flags. It can be placed on classes, members, enums,
    /// structs, interfaces and delegates.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Delegate |
                    AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field |
                    AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property |
                    AttributeTargets.Struct)]
    internal sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}

namespace Rensaria.Services
{
    /// <summary>
    /// Stateless static helpers: each method uses only its arguments and locals.
    /// </summary>
    public static class GoogleMapsHelpers
    {
        /// <summary>
        /// Encode coordinates to Google polyline including time and accuracy.
        /// 
        /// See:
        /// https://developers.google.com/maps/documentation/utilities/polylinealgorithm?hl=en
        /// </summary>
        /// <param name="coordinates">Coordinates to encode.</param>
        /// <returns>T he encoded polyline.</returns>
        public static string EncodeCoordinates(IEnumerable<TimedPosition> coordinates)
        {
            // Scaling by 100000 keeps five decimal places. For example, 52.123456 * 100000 =
            // 5212345.6, which the int cast below truncates toward zero to 5212345.
            double PolylineAlgorithmPrecision = 100000;

            // The previous values start at zero, so the first point is written as its full scaled
            // values.
            var lastLat = 0;
            var lastLng = 0;
            long lastDateTime = 0;

            var encodedPath = new StringBuilder();
            // This prefix marks the timed format, and DecodeWithTimestamps skips it when it is
            // present.
            encodedPath.Append("V2=>");

            foreach (var location in coordinates)
            {
                int lat = (int) (location.Lat * PolylineAlgorithmPrecision);
                int lng = (int) (location.Lng * PolylineAlgorithmPrecision);

                // DateTimeOffset.UtcTicks counts UTC time, so the offset itself is not stored.
                long dateTimeTicks = location.DateTime.UtcTicks;

                // Accuracy is cut to a whole number before it is encoded.
                int accuracy = (int) location.Accuracy;

                // Each point is written as lat, lng, timestamp difference and accuracy, and the
                // decoder must read them in exactly this order.
                encodedPath.Append(EncodeSignedNumber(lat - lastLat));
                encodedPath.Append(EncodeSignedNumber(lng - lastLng));
                // Because lastDateTime starts at 0, the first difference is the full UTC tick
                // count, which needs many 5-bit chunks.
                encodedPath.Append(EncodeSignedNumber(dateTimeTicks - lastDateTime));
                // No previous accuracy is kept, because each accuracy is written as its whole
                // value.
                encodedPath.Append(EncodeSignedNumber(accuracy));

                lastLat = lat;
                lastLng = lng;
                lastDateTime = dateTimeTicks;
            }

            return encodedPath.ToString();
        }
        
        /// <summary>
        /// Encode coordinates to Google polyline.
        /// 
        /// See:
        /// https://developers.google.com/maps/documentation/utilities/polylinealgorithm?hl=en
        /// </summary>
        /// <param name="coordinates">Coordinates to encode.</param>
        /// <returns>T he encoded polyline.</returns>
        public static string EncodeCoordinates(IEnumerable<Location> coordinates)
        {
            // Uses the same scaling and difference scheme as the timed encoder, with only two
            // values per point and no prefix.
            double PolylineAlgorithmPrecision = 100000;

            var lastLat = 0;
            var lastLng = 0;

            var encodedPath = new StringBuilder();

            foreach (var location in coordinates)
            {
                int lat = (int) (location.Lat * PolylineAlgorithmPrecision);
                int lng = (int) (location.Lng * PolylineAlgorithmPrecision);
                
                encodedPath.Append(EncodeSignedNumber(lat - lastLat));
                encodedPath.Append(EncodeSignedNumber(lng - lastLng));

                lastLat = lat;
                lastLng = lng;
            }

            return encodedPath.ToString();
        }

        /// <summary>
        /// Decode Google polyline.
        /// 
        /// See:
        /// https://developers.google.com/maps/documentation/utilities/polylinealgorithm?hl=en
        /// </summary>
        /// <param name="encodedPoints">Points to decode.</param>
        /// <returns>The decoded coordinates.</returns>
        public static IEnumerable<TimedPosition> DecodeWithTimestamps(string encodedPoints)
        {
            // Empty input throws just as null does. Because this method is an iterator, the check
            // only runs once enumeration starts, not when the method is called.
            if (string.IsNullOrEmpty(encodedPoints))
            {
                throw new ArgumentNullException(nameof(encodedPoints));
            }

            var polylineChars = encodedPoints.ToCharArray();
            // The timed encoder's "V2=>" prefix is skipped.
            var index = encodedPoints.StartsWith("V2=>") ? 4 : 0;

            // These running sums are longs because the tick count is far beyond the int range.
            var currentLat = 0L;
            var currentLng = 0L;
            var currentTimestamp = 0L;

            while (index < polylineChars.Length)
            {
                // Read lat
                long next5Bits;
                var sum = 0L;
                var shifter = 0;
                do
                {
                    // Subtracting 63 gives 6 bits: the low 5 are data, and the value 32 marks that
                    // another chunk follows. For example, 'A' (65) gives 2, with no continuation.
                    next5Bits = polylineChars[index++] - 63;
                    sum |= (next5Bits & 31) << shifter;
                    shifter += 5;
                } while (next5Bits >= 32 && index < polylineChars.Length);

                // A latitude that ends on the last character has no longitude after it, so no
                // point is produced.
                if (index >= polylineChars.Length)
                    break;

                // Undoes the zig-zag: an odd sum means a negative value. For example, sum 1 gives
                // ~0 = -1, and sum 2 gives 1.
                currentLat += (sum & 1) == 1 ? ~(sum >> 1) : sum >> 1;

                // Read lng
                sum = 0;
                shifter = 0;
                do
                {
                    next5Bits = polylineChars[index++] - 63;
                    sum |= (next5Bits & 31) << shifter;
                    shifter += 5;
                } while (next5Bits >= 32 && index < polylineChars.Length);

                // Breaks only when the longitude was cut off with its continuation bit still set.
                if (index >= polylineChars.Length && next5Bits >= 32)
                    break;

                currentLng += (sum & 1) == 1 ? ~(sum >> 1) : sum >> 1;

                // Read timestamp
                sum = 0;
                shifter = 0;
                do
                {
                    next5Bits = polylineChars[index++] - 63;
                    sum |= (next5Bits & 31) << shifter;
                    shifter += 5;
                } while (next5Bits >= 32 && index < polylineChars.Length);

                // A timestamp that ends on the last character yields no point.
                if (index >= polylineChars.Length)
                    break;

                currentTimestamp += (sum & 1) == 1 ? ~(sum >> 1) : sum >> 1;

                // Read accuracy, written as is and not as a delta
                sum = 0;
                shifter = 0;
                do
                {
                    next5Bits = polylineChars[index++] - 63;
                    sum |= (next5Bits & 31) << shifter;
                    shifter += 5;
                } while (next5Bits >= 32 && index < polylineChars.Length);

                // Breaks only when the accuracy was cut off mid-value. Accuracy is zig-zag decoded
                // on its own and not added to a running sum.
                if (index >= polylineChars.Length && next5Bits >= 32)
                    break;

                // UTC ticks are read back with a zero offset. Dividing by 100000 undoes the
                // encoder's scaling.
                yield return new TimedPosition()
                {
                    Lat = Convert.ToDouble(currentLat) / 100000,
                    Lng = Convert.ToDouble(currentLng) / 100000,
                    DateTime = new DateTimeOffset(currentTimestamp, TimeSpan.Zero),
                    Accuracy = (sum & 1) == 1 ? ~(sum >> 1) : sum >> 1,
                };
            }
        }
        
        /// <summary>
        /// Decode Google polyline.
        /// 
        /// See:
        /// https://developers.google.com/maps/documentation/utilities/polylinealgorithm?hl=en
        /// </summary>
        /// <param name="encodedPoints">Points to decode.</param>
        /// <returns>The decoded coordinates.</returns>
        public static IEnumerable<Location> DecodeWithoutTimestamps(string encodedPoints)
        {
            // Empty input throws too. As in the timed decoder, the throw is deferred until
            // enumeration starts.
            if (string.IsNullOrEmpty(encodedPoints))
            {
                throw new ArgumentNullException(nameof(encodedPoints));
            }

            var polylineChars = encodedPoints.ToCharArray();
            var index = 0;

            var currentLat = 0L;
            var currentLng = 0L;

            while (index < polylineChars.Length)
            {
                // Read lat
                long next5Bits;
                var sum = 0L;
                var shifter = 0;
                do
                {
                    next5Bits = polylineChars[index++] - 63;
                    sum |= (next5Bits & 31) << shifter;
                    shifter += 5;
                } while (next5Bits >= 32 && index < polylineChars.Length);

                if (index >= polylineChars.Length)
                    break;

                currentLat += (sum & 1) == 1 ? ~(sum >> 1) : sum >> 1;

                // Read lng
                sum = 0;
                shifter = 0;
                do
                {
                    next5Bits = polylineChars[index++] - 63;
                    sum |= (next5Bits & 31) << shifter;
                    shifter += 5;
                } while (next5Bits >= 32 && index < polylineChars.Length);

                // A longitude that ends on the last character still yields its point, and then the
                // loop ends.
                if (index >= polylineChars.Length && next5Bits >= 32)
                    break;

                currentLng += (sum & 1) == 1 ? ~(sum >> 1) : sum >> 1;
             
                yield return new Location()
                {
                    Lat = Convert.ToDouble(currentLat) / 100000,
                    Lng = Convert.ToDouble(currentLng) / 100000,
                };
            }
        }

        /// <summary>
        /// Zig-zag step: shifting left frees the low bit, and inverting negative values sets it.
        /// For example, 3 becomes 6, and -3 becomes ~(-6) = 5.
        /// </summary>
        private static string EncodeSignedNumber(long num)
        {
            long sgn_num = num << 1;
            if (num < 0)
            {
                sgn_num = ~sgn_num;
            }

            return EncodeNumber(sgn_num);
        }

        /// <summary>
        /// Emits 5 bits at a time, lowest bits first. Every chunk except the last gets 0x20 added,
        /// and each chunk is offset by 63 into a printable character. For example, 6 becomes 'E'
        /// (69). 40 becomes (0x20|8)+63 = 'g' and then 1+63 = '@'.
        /// </summary>
        private static string EncodeNumber(long num)
        {
            var encodedString = new StringBuilder();
            // Any value below 32 fits in a single chunk and skips this loop.
            while (num >= 0x20)
            {
                encodedString.Append(Convert.ToChar((0x20 | (num & 0x1f)) + 63));
                num >>= 5;
            }

            encodedString.Append(Convert.ToChar(num + 63));

            return encodedString.ToString();
        }
    }

    /// <summary>
    /// GPS position with timestamp.
    /// </summary>
    public class TimedPosition : Location
    {
        /// <summary>
        /// DateTime.
        /// </summary>
        public DateTimeOffset DateTime { get; set; }

        /// <summary>
        /// Accuracy.
        /// </summary>
        public double Accuracy { get; set; }
    }
}
