/*
 * Stores and reads the app's settings in the device preferences through Xamarin.Essentials, under
 * string keys, for bool, string, int and long values. The environment flags come from the name
 * saved under "Environment", compared with the ApiServices environment names. With no name saved,
 * Environment reads as the empty string.
 */
using Rensaria.Services;
using Rensaria.Services.Abstractions;
using Xamarin.Essentials;

namespace LorneTix.Passenger.Services
{
    /// <summary>
    /// The app's settings, kept in the device preferences. The environment is the name
    /// ApiServices stores under "Environment" after a sign-in on a prefixed login.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        public string Environment => Preferences.Get("Environment", string.Empty);

        /// <summary>
        /// IsDevEnv matches any of three environment names; IsDevOrTestEnv adds the test name to
        /// these.
        /// </summary>
        public bool IsDevEnv => Environment == ApiServices.EnvDev || Environment == ApiServices.EnvDev2 || Environment == ApiServices.EnvLocal;

        public bool IsDevOrTestEnv => IsDevEnv || Environment == ApiServices.EnvTest;

        public bool AddOrUpdateValue(string key, bool value)
        {
            Preferences.Set(key, value);
            // Every setter returns true, so the result says nothing about whether the write took
            // effect.
            return true;
        }

        /// <summary>
        /// Each getter returns defaultValue when nothing is stored under the key.
        /// </summary>
        public bool GetValueOrDefault(string key, bool defaultValue) => Preferences.Get(key, defaultValue);

        public bool AddOrUpdateValue(string key, string value)
        {
            Preferences.Set(key, value);
            return true;
        }

        public string GetValueOrDefault(string key, string defaultValue) => Preferences.Get(key, defaultValue);

        public bool AddOrUpdateValue(string key, int value)
        {
            Preferences.Set(key, value);
            return true;
        }

        public int GetValueOrDefault(string key, int defaultValue) => Preferences.Get(key, defaultValue);

        public bool AddOrUpdateValue(string key, long value)
        {
            Preferences.Set(key, value);
            return true;
        }

        public long GetValueOrDefault(string key, long defaultValue) => Preferences.Get(key, defaultValue);

        /// <summary>
        /// This removes every preference the app has written through Preferences, the saved
        /// environment name included.
        /// </summary>
        public void Clear() => Preferences.Clear();
    }
}
