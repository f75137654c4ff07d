/*
 * Checks an optional integer against an inclusive range, treats a missing value as valid, and
 * reports in the message which bound was crossed.
 */
using Matcha.Validation;
using Xamarin.Forms;

namespace LorneTix.Passenger.ViewModels
{
    public class MinMaxNullableRule : ValidationRule<int?>
    {
        private readonly int _min;
        private readonly int _max;

        public MinMaxNullableRule(string propertyName, int min, int max) : base(propertyName)
        {
            _min = min;
            _max = max;
        }

        protected override bool CheckValue(int? value)
        {
            // A missing value counts as valid, so this rule alone does not make the field
            // required.
            if (!value.HasValue)
            {
                ValidationMessage = string.Empty;
                return true;
            }

            // While design mode is enabled, the rule reports the lower-bound failure whatever the
            // value.
            if (value.Value < _min || DesignMode.IsDesignModeEnabled)
            {
                ValidationMessage = $"{PropertyName} should be at least {_min}";
                return false;
            }

            if (value.Value > _max)
            {
                // The upper bound is shown as one past the maximum: with max 99 the message says
                // "less than 100", and 99 itself passes.
                ValidationMessage = $"{PropertyName} should be less than {_max + 1}";
                return false;
            }

            ValidationMessage = string.Empty;
            return true;
        }
    }
}
