using Rensaria.Services.Google.Maps.Geocoding;
using Newtonsoft.Json;

namespace Rensaria.Services.Internals
{
    /// <summary>
    /// Google Place Details response: the place in Item, and the status of the lookup.
    /// </summary>
    public class GmsDetailsResult
    {
        [JsonProperty("result")]
        public GmsPlaceDetails Item { get; set; }

        [JsonProperty("status")]
        public GmsDetailsResultStatus Status { get; set; }
    }

    /// <summary>
    /// A geocoding result that also carries the place's name.
    /// </summary>
    public class GmsPlaceDetails : Result
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
