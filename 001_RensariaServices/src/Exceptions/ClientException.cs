/*
 * Exception holding an error label; From uses the response reason phrase as Error and the raw
 * response body as Message, and keeps the ApiException as the inner exception.
 */
using System;
using Refit;

namespace Rensaria.Services.Exceptions {
    public class ClientException : Exception {
        public string Error { get; }

        public ClientException(string error, string message) : base(message) {
            Error = error;
        }

        public ClientException(string error, string message, Exception innerException) : base(message, innerException) {
            Error = error;
        }

        public static ClientException From(ApiException exception) {
            return new ClientException(exception.ReasonPhrase, exception.Content, exception);
        }
    }
}
