/*
 * Holds a single value that may be either an email or a phone number.
 */
using Newtonsoft.Json;

namespace Rensaria.Services.Internals
{
    internal class ForgotPasswordBindingModel
    {
        /// <summary>
        /// Written to JSON as "Email" even when it holds a phone number.
        /// </summary>
        [JsonProperty("Email")]
        public string EmailOrPhoneNumber { get; set; }
    }
}
