// Stand-in for Xamarin.Essentials.Preferences: typed key/value stores kept as JSON files in the
// device folder (prefs/<store>.json), re-read on each access and replaced atomically.
using System;
using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;
using Xamarin.Essentials.Hosting;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private const string DefaultStore = "xamarinessentials";
        private static readonly object _lock = new object();

        public static bool ContainsKey(string key) => ContainsKey(key, null);

        public static bool ContainsKey(string key, string sharedName)
        {
            lock (_lock)
            {
                return Read(sharedName).ContainsKey(key);
            }
        }

        public static void Remove(string key) => Remove(key, null);

        public static void Remove(string key, string sharedName)
        {
            lock (_lock)
            {
                var store = Read(sharedName);
                if (store.Remove(key))
                {
                    Write(sharedName, store);
                }
            }
        }

        public static void Clear() => Clear(null);

        public static void Clear(string sharedName)
        {
            lock (_lock)
            {
                Write(sharedName, new JsonObject());
            }
        }

        /// <summary>
        /// Only string, bool, int, long and double are typed here; Xamarin.Essentials Preferences
        /// also has float and DateTime overloads.
        /// </summary>
        public static string Get(string key, string defaultValue) => Get<string>(key, defaultValue, null);
        public static bool Get(string key, bool defaultValue) => Get<bool>(key, defaultValue, null);
        public static int Get(string key, int defaultValue) => Get<int>(key, defaultValue, null);
        public static long Get(string key, long defaultValue) => Get<long>(key, defaultValue, null);
        public static double Get(string key, double defaultValue) => Get<double>(key, defaultValue, null);

        public static string Get(string key, string defaultValue, string sharedName) => Get<string>(key, defaultValue, sharedName);
        public static bool Get(string key, bool defaultValue, string sharedName) => Get<bool>(key, defaultValue, sharedName);
        public static int Get(string key, int defaultValue, string sharedName) => Get<int>(key, defaultValue, sharedName);
        public static long Get(string key, long defaultValue, string sharedName) => Get<long>(key, defaultValue, sharedName);
        public static double Get(string key, double defaultValue, string sharedName) => Get<double>(key, defaultValue, sharedName);

        public static void Set(string key, string value) => Set(key, value, null);
        public static void Set(string key, bool value) => Set(key, value, null);
        public static void Set(string key, int value) => Set(key, value, null);
        public static void Set(string key, long value) => Set(key, value, null);
        public static void Set(string key, double value) => Set(key, value, null);

        public static void Set(string key, string value, string sharedName)
        {
            if (value == null)
            {
                Remove(key, sharedName);
                return;
            }

            SetNode(key, JsonValue.Create(value), sharedName);
        }

        public static void Set(string key, bool value, string sharedName) => SetNode(key, JsonValue.Create(value), sharedName);
        public static void Set(string key, int value, string sharedName) => SetNode(key, JsonValue.Create(value), sharedName);
        public static void Set(string key, long value, string sharedName) => SetNode(key, JsonValue.Create(value), sharedName);
        public static void Set(string key, double value, string sharedName) => SetNode(key, JsonValue.Create(value), sharedName);

        private static T Get<T>(string key, T defaultValue, string sharedName)
        {
            JsonNode node;
            lock (_lock)
            {
                if (!Read(sharedName).TryGetPropertyValue(key, out node) || node == null)
                {
                    return defaultValue;
                }
            }

            // Values written by hand or by another writer may hold "10" for 10 or "true" for true.
            var text = node is JsonValue value && value.TryGetValue(out string s) ? s : node.ToJsonString();
            if (typeof(T) == typeof(string))
            {
                return (T)(object)text;
            }

            try
            {
                return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                return defaultValue;
            }
        }

        private static void SetNode(string key, JsonNode value, string sharedName)
        {
            lock (_lock)
            {
                var store = Read(sharedName);
                store[key] = value;
                Write(sharedName, store);
            }
        }

        private static string PathOf(string sharedName)
        {
            var name = string.IsNullOrEmpty(sharedName) ? DefaultStore : sharedName;
            return Path.Combine(DeviceHost.Folder, "prefs", name + ".json");
        }

        private static JsonObject Read(string sharedName)
        {
            var path = PathOf(sharedName);
            if (!File.Exists(path))
            {
                return new JsonObject();
            }

            var text = File.ReadAllText(path);
            return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text).AsObject();
        }

        private static void Write(string sharedName, JsonObject store)
        {
            var path = PathOf(sharedName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
            File.WriteAllText(temp, store.ToJsonString());
            File.Move(temp, path, true);
        }
    }
}
