/*
 * Carries only the request id of a verification request.
 */
namespace Rensaria.Services.Internals
{
    public class VerifyRequestViewModel
    {
        public string RequestId { get; set; }
    }
}
