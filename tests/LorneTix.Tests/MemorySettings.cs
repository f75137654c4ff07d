using System.Collections.Generic;
using Rensaria.Services.Abstractions;

namespace LorneTix.Tests
{
    /// <summary>
    /// Settings held in a dictionary, for driving ApiServices alone.
    /// </summary>
    public class MemorySettings : ISettingsService
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public string Environment => GetValueOrDefault("Environment", string.Empty);
        public bool IsDevEnv => false;
        public bool IsDevOrTestEnv => false;

        private bool Set(string key, object value) { _values[key] = value; return true; }
        private T Get<T>(string key, T defaultValue) => _values.TryGetValue(key, out var value) ? (T)value : defaultValue;

        public bool AddOrUpdateValue(string key, bool value) => Set(key, value);
        public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue);
        public bool AddOrUpdateValue(string key, string value) => Set(key, value);
        public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue);
        public bool AddOrUpdateValue(string key, int value) => Set(key, value);
        public int GetValueOrDefault(string key, int defaultValue) => Get(key, defaultValue);
        public bool AddOrUpdateValue(string key, long value) => Set(key, value);
        public long GetValueOrDefault(string key, long defaultValue) => Get(key, defaultValue);
        public void Clear() => _values.Clear();
    }
}
