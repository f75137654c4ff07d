/*
 * Holds a phone number with its country code, a request id and a verification reason.
 */
namespace Rensaria.Services.Internals
{
    public class VerifyRequestBindingModel
    {
        public string CountryCode { get; set; }
        public string PhoneNumber { get; set; }
        public string RequestId { get; set; }
        public VerifyRequestReason Reason { get; set; }
    }
}
