/*
 * Coordinate pair that serializes only through the short JSON keys "lat" and "lng".
 */
using Newtonsoft.Json;

namespace Rensaria.Services.Google.Maps {
    [JsonObject(MemberSerialization.OptIn)]
    public class LatLng {
        [JsonProperty("lat")]
        public double Latitude { get; set; }
        [JsonProperty("lng")]
        public double Longitude { get; set; }
    }
}
