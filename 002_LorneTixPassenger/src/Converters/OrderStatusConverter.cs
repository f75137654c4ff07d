/*
 * Maps an order status, given as the enum or its text, to an upper-case label for display. Text
 * that fails to parse shows as CANCELED, and Done shows as COMPLETED.
 */
using System;
using System.Globalization;
using Rensaria.Services.Abstractions.Models;
using Xamarin.Forms;

namespace LorneTix.Passenger.Converters
{
    public class OrderStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws on ToString before any parsing. Numeric text parses even when it
            // names no member, and then shows as those digits.
            switch (!Enum.TryParse(value.ToString(), out OfferOrderStatus status)
                ? OfferOrderStatus.Canceled
                : status)
            {
                case OfferOrderStatus.Canceled: return "CANCELED";
                case OfferOrderStatus.Done: return "COMPLETED";
                default:
                    return status.ToString().ToUpper();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
