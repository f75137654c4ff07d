/*
 * Stores and reads navigation parameters keyed by the simple name of the type argument, so
 * PutNamedValue<Foo> and GetNamedValue<Foo> meet under "Foo". The key comes from T, not from the
 * value's runtime type, and same-named types in different namespaces share one key.
 */
using Prism.Navigation;

namespace LorneTix.Passenger.Services
{
    public static class NaviagationParametersExtensions
    {
        public static bool ContainsNamedKey<T>(this INavigationParameters @this)
        {
            var key = typeof(T).Name;
            return @this.ContainsKey(key);
        }

        public static void PutNamedValue<T>(this INavigationParameters @this, T value)
        {
            var key = typeof(T).Name;
            @this.Add(key, value);
        }

        public static T GetNamedValue<T>(this INavigationParameters @this)
        {
            var key = typeof(T).Name;
            return @this.GetValue<T>(key);
        }
    }
}
