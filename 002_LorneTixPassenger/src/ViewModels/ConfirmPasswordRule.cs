/*
 * Checks that a confirmation value equals the password, which is read through a delegate at each
 * check so that later edits to the password are compared.
 */
using System;
using Matcha.Validation;

namespace LorneTix.Passenger.ViewModels
{
    public class ConfirmPasswordRule : ValidationRule<string>
    {
        private readonly Func<string> getPassword;

        public ConfirmPasswordRule(string propertyName, Func<string> getPassword) : base(propertyName)
        {
            this.getPassword = getPassword;
        }

        protected override bool CheckValue(string value)
        {
            ValidationMessage = "Password confirmation does not match";

            // The comparison is ordinal, so it is exact and case-sensitive: "Abc" and "abc" fail,
            // and two null values compare equal and pass.
            if(string.CompareOrdinal(getPassword(), value) != 0)
                return false;

            ValidationMessage = string.Empty;
            return true;
        }
    }
}
