/*
 * Checks an integer against an inclusive range from min to max and reports in the message the
 * bound that was crossed.
 */
using Matcha.Validation;
using Xamarin.Forms;

namespace LorneTix.Passenger.ViewModels
{
    public class MinMaxRule : ValidationRule<int>
    {
        private readonly int _min;
        private readonly int _max;

        public MinMaxRule(string propertyName, int min, int max) : base(propertyName)
        {
            _min = min; _max = max;
        }

        protected override bool CheckValue(int value)
        {
            // The lower bound is tested first. So in design mode, or when min exceeds max, a
            // failing value reports the minimum.
            if (value < _min || DesignMode.IsDesignModeEnabled)
            {
                ValidationMessage = $"{PropertyName} should be at least {_min}";
                return false;
            }

            if (value > _max)
            {
                // The bound is reported as one past the maximum: max 10 gives "less than 11".
                ValidationMessage = $"{PropertyName} should be less than {_max+1}";
                return false;
            }

            ValidationMessage = string.Empty;
            return true;
        }
    }
}
