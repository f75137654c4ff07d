/*
 * Holds a request id and a code, together with the reason for the verification.
 */
namespace Rensaria.Services.Internals
{
    public class VerifyCheckBindingModel
    {
        public string RequestId { get; set; }
        public string Code { get; set; }
        public VerifyRequestReason Reason { get; set; }
    }
}
