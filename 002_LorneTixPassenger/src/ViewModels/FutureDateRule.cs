/*
 * Rejects a date earlier than today, with a message built from the property name; any date from
 * today onward passes.
 */
using System;
using Matcha.Validation;
using Xamarin.Forms;

namespace LorneTix.Passenger.ViewModels
{
    public class FutureDateRule : ValidationRule<DateTime>
    {
        private readonly int _min;
        private readonly int _max;

        public FutureDateRule(string propertyName) : base(propertyName) { }

        protected override bool CheckValue(DateTime value)
        {
            // Today itself passes, because only values before midnight today fail. While design
            // mode is enabled, the rule fails for every value.
            if (value < DateTime.Today || DesignMode.IsDesignModeEnabled)
            {
                ValidationMessage = PropertyName + " cannot be less than today";
                return false;
            }

            return true;
        }
    }
}
