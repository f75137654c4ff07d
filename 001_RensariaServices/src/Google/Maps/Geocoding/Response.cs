/*
 * Top-level Google Geocoding reply; opt-in mode maps only the attributed results, status and
 * error_message fields.
 */
using Newtonsoft.Json;

namespace Rensaria.Services.Google.Maps.Geocoding {
    [JsonObject(MemberSerialization.OptIn)]
    public class Response {
        [JsonProperty("results")]
        public Result[] Results { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("error_message")]
        public string ErrorMessage { get; set; }
    }
}
