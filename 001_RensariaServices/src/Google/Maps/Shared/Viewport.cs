/*
 * Rectangle given by its southwest and northeast corners, under opt-in JSON mapping.
 */
using Newtonsoft.Json;

namespace Rensaria.Services.Google.Maps.Shared {
    [JsonObject(MemberSerialization.OptIn)]
    public class Viewport {
        /// <summary>
        /// Private, so outside code must supply both corners through the public constructor.
        /// </summary>
        private Viewport() { }

        public Viewport(LatLng southWest, LatLng northEast) {
            Southwest = southWest;
            Northeast = northEast;
        }

        [JsonProperty("southwest")]
        public LatLng Southwest { get; set; }
        [JsonProperty("northeast")]
        public LatLng Northeast { get; set; }
    }
}
