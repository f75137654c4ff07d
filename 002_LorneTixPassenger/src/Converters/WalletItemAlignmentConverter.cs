using System;
using System.Globalization;
using Xamarin.Forms;

namespace LorneTix.Passenger.Converters
{
    /// <summary>
    /// Placement of a payment method's name by Type: a PayPal account, often a long e-mail
    /// address, takes the whole row so it can be cut short; other names sit at the row's end.
    /// </summary>
    public class WalletItemAlignmentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as string == "PayPal" ? LayoutOptions.FillAndExpand : LayoutOptions.EndAndExpand;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
