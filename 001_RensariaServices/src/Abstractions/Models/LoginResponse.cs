/*
 * Deserializes the token endpoint's JSON into a LoginResponse with Newtonsoft, mapping OAuth-style
 * names such as access_token and refresh_token together with extra account fields. Every account
 * flag, including PhoneNumberConfirmed and Roles, is typed as a string, so callers parse it before
 * using it as a bool or a list.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Rensaria.Services.Abstractions.Models
{
    /// <summary>
    /// Representation of the access_token response
    /// </summary>
    public class LoginResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
        
        [JsonProperty("token_type")]
        public string TokenType { get; set; }
        
        /// <summary>
        /// Under the OAuth 2.0 token response, expires_in is the token lifetime in seconds, so 3600
        /// means one hour.
        /// </summary>
        [JsonProperty("expires_in")]
        public long ExpiresIn { get; set; }
        
        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }
        
        [JsonProperty("userName")]
        public string UserName { get; set; }
        
        [JsonProperty("UserProfile")]
        public string UserProfile { get; set; }

        [JsonProperty("TaxiBookingMode")]
        public string TaxiBookingMode { get; set; }

        [JsonProperty("PhoneNumberConfirmed")]
        public string PhoneNumberConfirmed { get; set; }

        [JsonProperty("EmailConfirmed")]
        public string EmailConfirmed { get; set; }

        [JsonProperty("Roles")]
        public string Roles { get; set; }

        [JsonProperty("ClientHasAcceptedTC")]
        public string ClientHasAcceptedTc { get; set; }

        [JsonProperty("IsSystemActive")]
        public string IsSystemActive { get; set; }

        [JsonProperty("TorrizoDriverHasAcceptedTC")]
        public string TorrizoDriverHasAcceptedTc { get; set; }

        /// <summary>
        /// The .issued and .expires keys keep their leading dots in the JSON, and both stay strings
        /// here rather than DateTime.
        /// </summary>
        [JsonProperty(".issued")]
        public string Issued { get; set; }

        [JsonProperty(".expires")]
        public string Expires { get; set; }

        public static LoginResponse FromJson(string json)
        {
            // Uses default serializer settings: unknown fields are skipped, a JSON null literal
            // yields null, and malformed text throws a Newtonsoft exception.
            return JsonConvert.DeserializeObject<LoginResponse>(json);
        }
    }

    internal class Converter
    {
        /// <summary>
        /// These settings ignore $-prefixed metadata and stop the reader from turning date-like
        /// strings into dates on its own. DateTime members are still read through
        /// IsoDateTimeConverter, which assumes UTC when a date carries no offset.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                new Newtonsoft.Json.Converters.IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            },
        };
    }
}
