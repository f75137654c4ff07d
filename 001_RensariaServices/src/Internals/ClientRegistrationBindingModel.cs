/*
 * Collects a client's sign-up data: phone number with country code, the confirmation request id
 * and code, name, email, and password with its confirmation. Age, sex, departure date and passport
 * id are also carried, and Age and DepartureDate may be null.
 */
using System;

namespace Rensaria.Services.Internals
{
    public class ClientRegistrationBindingModel
    {
        public string CountryCode { get; set; }
        public string PhoneNumber { get; set; }
        public string ConfirmationRequestId { get; set; }
        public string ConfirmationCode { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }

        public int? Age { get; set; }
        public string Sex { get; set; }
        public DateTime? DepartureDate { get; set; }
        public string PassportId { get; set; }
    }
}
