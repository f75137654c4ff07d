/*
 * Holds an email or phone number, a new password with its confirmation, and a request id with its
 * code.
 */
using Newtonsoft.Json;

namespace Rensaria.Services.Internals
{
    public class ResetPasswordBindingModel
    {
        /// <summary>
        /// Written to JSON as "Email" whatever value it holds.
        /// </summary>
        [JsonProperty("Email")]
        public string EmailOrPhoneNumber { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public string RequestId { get; set; }
        public string Code { get; set; }
    }
}
