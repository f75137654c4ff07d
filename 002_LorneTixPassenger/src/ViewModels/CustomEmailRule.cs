/*
 * Validates an email address against a regular expression and sets the message to "Invalid Email"
 * when the address does not match.
 */
using System.Text.RegularExpressions;
using Matcha.Validation;

namespace LorneTix.Passenger.ViewModels
{
    public class CustomEmailRule : ValidationRule<string>
    {
        public CustomEmailRule(string propertyName) : base(propertyName)
        {
        }

        protected override bool CheckValue(string value)
        {
            if (value == null)
                return IsValid = false;

            // The local part is runs of word and symbol characters joined by dots, then an @. The
            // domain is either dotted labels ending in a 2 to 4 letter suffix, or four
            // dot-separated groups of 1 to 3 digits.
            const string exp = @"^[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*@((([\-\w]+\.)+[a-zA-Z]{2,4})|(([0-9]{1,3}\.){3}[0-9]{1,3}))$";
            var regex = new Regex(exp);
            var match = regex.Match(value.ToLowerInvariant());
            ValidationMessage = match.Success ? string.Empty : "Invalid Email";
            return match.Success;
        }
    }
}
