using System;
using System.Globalization;
using Xamarin.Forms;

namespace LorneTix.Passenger.Converters
{
    /// <summary>
    /// False when the value equals the parameter, true otherwise; e.g. hides a count of zero.
    /// </summary>
    public class FalseOnConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
