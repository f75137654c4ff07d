/*
 * Holds a phone number with its country code, together with a request id and a code.
 */
namespace Rensaria.Services.Internals
{
    public class ChangePhoneNumberBindingModel
    {
        public string CountryCode { get; set; }
        public string PhoneNumber { get; set; }
        public string RequestId { get; set; }
        public string Code { get; set; }
    }
}
