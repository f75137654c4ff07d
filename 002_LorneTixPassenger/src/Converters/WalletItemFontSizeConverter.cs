using System;
using System.Globalization;
using Xamarin.Forms;

namespace LorneTix.Passenger.Converters
{
    /// <summary>
    /// Font size of a payment method's name by Type: 12 for a PayPal account, 14 otherwise.
    /// </summary>
    public class WalletItemFontSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as string == "PayPal" ? 12d : 14d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
