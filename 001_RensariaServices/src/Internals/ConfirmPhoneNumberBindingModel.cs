/*
 * Pairs a user id with a request id and a code.
 */
namespace Rensaria.Services.Internals
{
    public class ConfirmPhoneNumberBindingModel
    {
        public string UserId { get; set; }
        public string RequestId { get; set; }
        public string Code { get; set; }
    }
}
