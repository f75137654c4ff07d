/*
 * Declares how several input values are turned into one result of the target type, using an
 * optional parameter and a culture.
 */
using System;
using System.Globalization;

namespace LorneTix.Passenger.Converters
{
    public interface IMultiValueConverter
    {
        object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);
    }
}
