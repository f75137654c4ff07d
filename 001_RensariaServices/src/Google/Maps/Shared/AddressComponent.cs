/*
 * One piece of a geocoded address, with its long and short names and its type tags, under opt-in
 * mapping.
 */
using Newtonsoft.Json;

namespace Rensaria.Services.Google.Maps.Shared {
    [JsonObject(MemberSerialization.OptIn)]
    public class AddressComponent {
        [JsonProperty("long_name")]
        public string LongName { get; set; }
        [JsonProperty("short_name")]
        public string ShortName { get; set; }
        [JsonProperty("types")]
        public string[] Types { get; set; }
    }
}
