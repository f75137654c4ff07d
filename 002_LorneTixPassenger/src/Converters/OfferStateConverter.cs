using System;
using System.Globalization;
using Rensaria.Services.Abstractions.Models;
using Xamarin.Forms;

namespace LorneTix.Passenger.Converters
{
    /// <summary>
    /// Turns an offer order into a short label, looking at the ride status only when the order has
    /// reached Dispatched.
    /// </summary>
    public class OfferStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is OfferOrderViewModel item))
                return "Unknown";

            // Statuses ordered before Dispatched show their own enum name, which relies on the enum's
            // numeric order.
            if (item.OrderStatus < OfferOrderStatus.Dispatched)
                return item.OrderStatus.ToString();
            if (item.OrderStatus != OfferOrderStatus.Dispatched)
                return "Unknown";

            switch (item.RideStatus)
            {
                // An empty ride status counts as in progress, like the early ride stages.
                case "":
                case "Created":
                case "Started":
                case "OneMinuteAway":
                case "Arrived":
                    return "In progress";
                case "OnRide":
                    return "On the way";
                // Unlisted ride statuses, including null, fall through to "Unknown".
                default:
                    return "Unknown";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
