/*
 * Response shapes for a token request: a success body with user identity, access and refresh
 * tokens and status flags, and an error body with a code and a description. JsonProperty
 * attributes bind properties to JSON keys, and several of those keys differ from the property
 * names.
 */
using Newtonsoft.Json;

namespace Rensaria.Services.Internals
{
    internal class TokenSuccessResponse
    {
        [JsonProperty("UserId")]
        public string UserId { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Flags such as this one arrive as strings, not bools, so callers must parse the text.
        /// </summary>
        [JsonProperty("PhoneNumberConfirmed")]
        public string PhoneNumberConfirmed { get; set; }

        [JsonProperty("EmailConfirmed")]
        public string EmailConfirmed { get; set; }

        [JsonProperty("Roles")]
        public string Roles { get; set; }

        [JsonProperty("ClientHasAcceptedTC")]
        public string ClientHasAcceptedTermsAndConditions { get; set; }

        [JsonProperty("TorrizoDriverHasAcceptedTC")]
        public string TorrizoDriverHasAcceptedTermsAndConditions { get; set; }

        [JsonProperty("IsSystemActive")]
        public string IsSystemActive { get; set; }

        [JsonProperty("HasAcceptedTC")]
        public string CarOwnerHasAcceptedTermsAndConditions { get; set; }

        public bool ChangePassword { get; set; }
    }

    internal class TokenErrorResponse
    {
        /// <summary>
        /// Newtonsoft still fills these internal properties because they carry JsonProperty.
        /// </summary>
        [JsonProperty("error")]
        internal string Error { get; set; }

        [JsonProperty("error_description")]
        internal string ErrorDescription { get; set; }
    }
}
