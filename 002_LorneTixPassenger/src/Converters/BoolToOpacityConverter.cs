using System;
using System.Globalization;
using Xamarin.Forms;

namespace LorneTix.Passenger.Converters
{
    /// <summary>
    /// Shows what is enabled in full and dims what is not.
    /// </summary>
    public class BoolToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? 1.0 : 0.5;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
