using System;
using System.Globalization;
using Xamarin.Forms;

namespace LorneTix.Passenger.Converters
{
    /// <summary>
    /// Text colour from a payment method's IsEnabled: dark when it can be used, grey when not.
    /// </summary>
    public class WalletItemColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isEnabled && isEnabled ? Color.FromHex("#212121") : Color.FromHex("#9E9E9E");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
