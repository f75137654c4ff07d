/*
 * Declares a key-value settings store with bool, string, int and long overloads, environment flags
 * and Clear.
 */
namespace Rensaria.Services.Abstractions
{
    public interface ISettingsService
    {
        string Environment { get; }

        bool IsDevEnv { get; }

        bool IsDevOrTestEnv { get; }

        bool AddOrUpdateValue(string key, bool value);

        bool GetValueOrDefault(string key, bool defaultValue);

        bool AddOrUpdateValue(string key, string value);

        string GetValueOrDefault(string key, string defaultValue);

        bool AddOrUpdateValue(string key, int value);

        int GetValueOrDefault(string key, int defaultValue);

        /// <summary>
        /// A plain literal 0 as the default selects the int overload, so reading a long value needs
        /// a long default such as 0L.
        /// </summary>
        bool AddOrUpdateValue(string key, long value);

        long GetValueOrDefault(string key, long defaultValue);

        void Clear();
    }
}
