/*
 * Target shapes for deserializing place-search JSON. One wrapper reads a "results" array and the
 * other a "predictions" array, and both hold GmsPlacePrediction, so that type carries fields from
 * both response kinds. Keys missing from a given response leave their properties at their
 * defaults.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Rensaria.Services.Internals
{
    public class GmsNearbyResult
    {
        [JsonProperty("results")]
        public IEnumerable<GmsPlacePrediction> Results { get; set; }
    }

    public class GmsPlaceResult
    {
        [JsonProperty("predictions")]
        public IEnumerable<GmsPlacePrediction> Predictions { get; set; }
    }

    public class GmsPlacePrediction
    {
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("place_id")]
        public string PlaceId { get; set; }

        [JsonProperty("reference")]
        public string Reference { get; set; }

        /// <summary>
        /// Unlike its neighbours, this property has no JsonProperty attribute.
        /// </summary>
        public string Subtitle { get; set; }

        [JsonProperty("icon")]
        public string Icon { get; set; }

        [JsonProperty("vicinity")]
        public string Vicinity { get; set; }

        /// <summary>
        /// This is a double, so a missing rating reads as 0 rather than null.
        /// </summary>
        [JsonProperty("rating")]
        public double Rating { get; set; }

        [JsonProperty("types")]
        public string[] Types { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("structured_formatting")]
        public GsmFormattedPrediction FormattedPrediction { get; set; }
    }

    public class GsmFormattedPrediction
    {
        [JsonProperty("main_text")]
        public string MainText { get; set; }

        [JsonProperty("secondary_text")]
        public string SecondaryText { get; set; }
    }
}
