/*
 * Obtains and refreshes tokens by posting form-encoded key/value pairs to one endpoint. Unlike the
 * other interfaces, it sends no bearer header.
 */
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Rensaria.Services.Internals
{
    internal interface ITokenApi
    {
        [Post("/TOKEN")]
        Task<TokenSuccessResponse> Token([Body(Refit.BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);

        [Post("/TOKEN")]
        Task<TokenSuccessResponse> RefreshToken([Body(Refit.BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);
    }
}
