/*
 * Holds a phone number that already includes its country code, together with a request id.
 */
namespace Rensaria.Services.Internals
{
    public class SmsResendForgotPasswordCodeBindingModel
    {
        public string PhoneNumberWithCountryCode { get; set; }
        public string RequestId { get; set; }
    }
}
