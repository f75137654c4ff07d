/*
 * Maps the JSON summary returned when a shift ends. Every JsonProperty name equals its property
 * name, so renaming a property still keeps the wire name.
 */
using Newtonsoft.Json;

namespace Rensaria.Services.Abstractions.Models
{
    public class EndShiftResponse
    {
        [JsonProperty("CarInspectionId")]
        public long CarInspectionId { get; set; }

        [JsonProperty("JobsCompleted")]
        public long JobsCompleted { get; set; }

        [JsonProperty("JobsDeclined")]
        public long JobsDeclined { get; set; }

        [JsonProperty("TimeActive")]
        public string TimeActive { get; set; }

        /// <summary>
        /// DistanceDriver, TimeActive and UnPaidCash are strings while Cash is a decimal, so the
        /// string values must be parsed before any arithmetic.
        /// </summary>
        [JsonProperty("DistanceDriver")]
        public string DistanceDriver { get; set; }

        [JsonProperty("Cash")]
        public decimal Cash { get; set; }

        [JsonProperty("UnPaidCash")]
        public string UnPaidCash { get; set; }

        [JsonProperty("UnPaidRides")]
        public int UnPaidRides { get; set; }

        [JsonProperty("PreviousKilometers")]
        public int PreviousKilometers { get; set; }
    }
}
