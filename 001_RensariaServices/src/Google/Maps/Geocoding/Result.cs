/*
 * One geocoding match: address parts, formatted address, geometry, a partial-match flag, a place
 * id and type tags. Unlike the other Maps classes it lacks opt-in mode, so any public property
 * added later would be serialized as well.
 */
using Rensaria.Services.Google.Maps.Shared;
using Newtonsoft.Json;

namespace Rensaria.Services.Google.Maps.Geocoding {
    public class Result {
        [JsonProperty("address_components")]
        public AddressComponent[] AddressComponents { get; set; }
        [JsonProperty("formatted_address")]
        public string FormattedAddress { get; set; }
        [JsonProperty("geometry")]
        public Geometry Geometry { get; set; }
        [JsonProperty("partial_match")]
        public bool PartialMatch { get; set; }
        [JsonProperty("place_id")]
        public string PlaceId { get; set; }
        [JsonProperty("types")]
        public string[] Types { get; set; }
    }
}
