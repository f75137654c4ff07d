/*
 * Validation rule for a PIN that passes only when the value has exactly 6 characters and the
 * supplied callback reports either no result yet or success.
 */
using Matcha.Validation;
using System;

namespace LorneTix.Passenger.ViewModels
{
    public class VerifyPinCustomRule : ValidationRule<string>
    {
        private readonly Func<bool?> funcVerified;

        public VerifyPinCustomRule(string propertyName, Func<bool?> funcVerified) : base(propertyName)
        {
            this.funcVerified = funcVerified;
        }

        protected override bool CheckValue(string value)
        {
            var verified = funcVerified();
            // For example, "12345" fails on length. "123456" passes when the callback returns null
            // or true, and fails when it returns false.
            return value?.Length == 6 && (verified == null || (bool) verified);
        }
    }
}
