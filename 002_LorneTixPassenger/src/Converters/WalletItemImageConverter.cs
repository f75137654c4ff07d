/*
 * Loads a payment method's image from its file name; the binding passes the whole item.
 */
using System;
using System.Globalization;
using LorneTix.Passenger.Models;
using Xamarin.Forms;

namespace LorneTix.Passenger.Converters
{
    /// <summary>
    /// A payment method's image file, e.g. "cash.png".
    /// </summary>
    public class WalletItemImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null Image, or a value that is not a PaymentMethodViewModel, gives null instead of
            // an image source.
            return value is PaymentMethodViewModel item && item.Image != null ? ImageSource.FromFile(item.Image) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
