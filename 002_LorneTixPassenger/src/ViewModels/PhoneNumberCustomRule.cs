/*
 * Validates a phone number by passing it to a check supplied by the caller, after rejecting empty
 * input with its own message. In design mode the rule shows a sample message and every check
 * fails.
 */
using LorneTix.Passenger.Services;
using Matcha.Validation;
using PhoneNumbers;
using Xamarin.Forms;
using static PhoneNumbers.PhoneNumberUtil;

namespace LorneTix.Passenger.ViewModels
{
    public class PhoneNumberCustomRule : ValidationRule<string>
    {
        /// <summary>
        /// Returns true when the given number is acceptable; the rule holds no parsing logic of its
        /// own.
        /// </summary>
        private readonly System.Func<string,bool> numberUtilCheck;

        public PhoneNumberCustomRule(System.Func<string,bool> numberUtilCheck, string propertyName) : base(propertyName)
        {
            this.numberUtilCheck = numberUtilCheck;

            if (DesignMode.IsDesignModeEnabled)
                ValidationMessage = "Sample error message";
        }

        protected override bool CheckValue(string value)
        {
            if (!DesignMode.IsDesignModeEnabled)
            {
                // Null or empty text is rejected here, so the delegate never receives it.
                if(string.IsNullOrEmpty(value))
                {
                    ValidationMessage = "Number can not be empty";
                    return false;
                }

                var isValid = numberUtilCheck(value);
                ValidationMessage = isValid ? string.Empty : "Wrong mobile number";
                return isValid;
            }

            return false;
        }

    }
}
