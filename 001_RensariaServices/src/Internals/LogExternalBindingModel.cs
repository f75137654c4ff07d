/*
 * Wraps a single Message string as one request body.
 */
using Newtonsoft.Json;
using Refit;
using System.Net.Http;

namespace Rensaria.Services.Internals
{
    internal class LogExternalBindingModel
    {
        public string Message { get; set; }
    }
}
