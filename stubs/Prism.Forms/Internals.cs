// Stand-in for Prism.Forms: value conversion shared by parameters and commands, and main-thread marshalling.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism
{
    internal static class ValueConversion
    {
        internal static T To<T>(object value)
        {
            if (value == null)
            {
                return default;
            }

            if (value is T typed)
            {
                return typed;
            }

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
            {
                return (T)Enum.Parse(type, value.ToString());
            }

            if (value is IConvertible)
            {
                return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }

            throw new InvalidCastException($"Cannot convert {value.GetType()} to {typeof(T)}.");
        }
    }

    internal static class UiThread
    {
        internal static Task<T> Run<T>(Func<Task<T>> work)
        {
            return Device.IsInvokeRequired ? Device.InvokeOnMainThreadAsync(work) : work();
        }
    }
}
