using System;
using System.Globalization;
using Rensaria.Services.Abstractions.Models;
using Xamarin.Forms;

namespace LorneTix.Passenger.Converters
{
    public class PaymentInfoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that fails to parse is labelled "CASH", as are Cash and Unknown; a null
            // value throws here.
            var parsed = Enum.TryParse(value.ToString(), out PaymentMethodExtended paymentEnum);
            return !parsed || paymentEnum == PaymentMethodExtended.Cash ||
                   paymentEnum == PaymentMethodExtended.Unknown
                ? "CASH"
                : "PAID";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
