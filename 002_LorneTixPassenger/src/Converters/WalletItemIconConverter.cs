/*
 * Turns a whole payment-method row into an icon source, so the binding must pass the item itself,
 * not one of its properties.
 */
using System;
using System.Globalization;
using LorneTix.Passenger.Models;
using Xamarin.Forms;

namespace LorneTix.Passenger.Converters
{
    /// <summary>
    /// A payment method's icon: its Font Awesome glyph where it has one, otherwise its image.
    /// </summary>
    public class WalletItemIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other value, null included, gives no icon.
            if (!(value is PaymentMethodViewModel item))
                return null;

            // A null or empty Icon falls back to the Image file name.
            if (string.IsNullOrEmpty(item.Icon))
                return ImageSource.FromFile(item.Image);

            // Glyphs use the same dark colour as enabled wallet text.
            return new FontImageSource { Glyph = item.Icon, FontFamily = item.FontFamily, Color = Color.FromHex("#212121") };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
