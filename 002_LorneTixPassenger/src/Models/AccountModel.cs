using System;
using Rensaria.Services.Internals;

namespace LorneTix.Passenger.Models
{
    /// <summary>
    /// What the sign-up and password-reset pages collect, handed from page to page.
    /// </summary>
    public class AccountModel
    {
        /// <summary>
        /// How long a new verification code must wait after the last request.
        /// </summary>
        public static TimeSpan MinSendCodeDelay { get; } = TimeSpan.FromMinutes(2);

        public string Environment { get; set; }
        public string CountryCode { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string RequestId { get; set; }
        public string Code { get; set; }
        public VerifyRequestReason? VerifyRequestReason { get; set; }
        public DateTimeOffset VerificationRequested { get; set; }

        public bool CanSendCode(DateTimeOffset utcNow, TimeSpan minDelay)
        {
            return utcNow - VerificationRequested >= minDelay;
        }

        /// <summary>
        /// The sign-in name: the full phone number, behind the environment prefix it was typed
        /// with, so the sign-in reaches the same server.
        /// </summary>
        public string GetIdentifier()
        {
            var identifier = CountryCode + PhoneNumber;
            return string.IsNullOrEmpty(Environment) ? identifier : Environment + ":" + identifier;
        }

        public void Reset()
        {
            Environment = CountryCode = PhoneNumber = Email = Password = Name = Surname = RequestId = Code = null;
            VerifyRequestReason = null;
            VerificationRequested = default;
        }
    }
}
