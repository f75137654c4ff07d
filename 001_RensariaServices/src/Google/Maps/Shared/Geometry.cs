/*
 * Where a geocoded result lies: the point, its location type string and a viewport; bounds reuses
 * the same rectangle type.
 */
using Newtonsoft.Json;

namespace Rensaria.Services.Google.Maps.Shared {
    [JsonObject(MemberSerialization.OptIn)]
    public class Geometry {
        [JsonProperty("location")]
        public LatLng Location { get; set; }
        [JsonProperty("location_type")]
        public string LocationType { get; set; }
        [JsonProperty("viewport")]
        public Viewport Viewport { get; set; }
        [JsonProperty("bounds")]
        public Viewport Bounds { get; set; }
    }
}
