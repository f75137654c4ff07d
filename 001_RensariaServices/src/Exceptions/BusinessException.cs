/*
 * Exception carrying a string status code taken from an API error body. Two factories build it,
 * one from a Refit ApiException and one from a raw HttpResponseMessage, and both fall back to a
 * generic code and message when no body is found.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Refit;

namespace Rensaria.Services.Exceptions {
    public class BusinessException : Exception {
        public string StatusCode { get; }

        public BusinessException(string statusCode, string message) : base(message) {
            StatusCode = statusCode;
        }

        public BusinessException(string statusCode, string message, Exception innerException) : base(message, innerException) {
            StatusCode = statusCode;
        }

        /// <summary>
        /// Lets Refit deserialize the error body; a null result gives the generic error, and the
        /// original exception is kept as the inner exception.
        /// </summary>
        public static async Task<BusinessException> FromApiExceptionAsync(ApiException exception) {
            var content = await exception.GetContentAsAsync<JsonData>();

            if (content == null) {
                return new BusinessException("UKNOWN_ERROR", "An error has occured.", exception);
            }

            return new BusinessException(content.StatusCode, content.Message, exception);
        }

        /// <summary>
        /// Reads the whole body before disposing the content, so the response body cannot be read
        /// again afterward; an empty or whitespace body gives the generic error with no inner
        /// exception.
        /// </summary>
        public static async Task<BusinessException> FromApiExceptionAsync(HttpResponseMessage response) {
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            response.Content.Dispose();

            if (string.IsNullOrWhiteSpace(content)) {
                return new BusinessException("UKNOWN_ERROR", "An error has occured.");
            }

            var json = JsonConvert.DeserializeObject<JsonData>(content);
            return new BusinessException(json.StatusCode, json.Message);
        }

        private class JsonData {
            public string StatusCode { get; set; }
            public string Message { get; set; }
        }
    }
}
