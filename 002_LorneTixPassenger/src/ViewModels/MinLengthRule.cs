/*
 * Requires a string of at least a configured length, with a message that names the property and
 * the required length.
 */
using Matcha.Validation;

namespace LorneTix.Passenger.ViewModels
{
    public class MinLengthRule : ValidationRule<string>
    {
        private readonly int minLength;

        public MinLengthRule(string propertyName, int minLength) : base(propertyName)
        {
            this.minLength = minLength;
        }

        protected override bool CheckValue(string value)
        {
            ValidationMessage = $"{PropertyName} should be at least {minLength} characters long";

            // Null, empty or whitespace-only input fails even when it is long enough. With
            // minLength 6, "abc" fails and "abcdef" passes.
            if (string.IsNullOrWhiteSpace(value) || value.Length < minLength)
                return false;

            ValidationMessage = string.Empty;
            return true;
        }
    }
}
