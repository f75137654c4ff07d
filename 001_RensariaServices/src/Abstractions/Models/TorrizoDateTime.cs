/*
 * Date and time as separate strings, bound to the exact JSON keys "Date" and "Time".
 */
using Newtonsoft.Json;

namespace Rensaria.Services.Abstractions.Models
{
    public class TorrizoDateTime
    {
        [JsonProperty("Date")]
        public string Date { get; set; }
        [JsonProperty("Time")]
        public string Time { get; set; }
    }
}
