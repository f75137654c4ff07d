// Stand-in for the device behind Xamarin.Essentials: the device folder, the device log and the
// backend address that the device stand-ins share.
using System;
using System.IO;

namespace Xamarin.Essentials.Hosting
{
    public static class DeviceHost
    {
        private static readonly object _logLock = new object();

        /// <summary>DEVICE_FOLDER, or "lornetix-device" in the temp folder when unset.</summary>
        public static string Folder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("DEVICE_FOLDER");
                return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "lornetix-device") : folder;
            }
        }

        /// <summary>DEVICE_SERVER_URL without a trailing slash, or null when unset.</summary>
        public static string ServerUrl
        {
            get
            {
                var url = Environment.GetEnvironmentVariable("DEVICE_SERVER_URL");
                return string.IsNullOrWhiteSpace(url) ? null : url.Trim().TrimEnd('/');
            }
        }

        /// <summary>Appends "kind: text" as one line to the device log.</summary>
        public static void Log(string kind, string text)
        {
            var line = kind + ": " + (text ?? string.Empty).Replace("\r", " ").Replace("\n", " ") + Environment.NewLine;
            lock (_logLock)
            {
                Directory.CreateDirectory(Folder);
                File.AppendAllText(Path.Combine(Folder, "device.log"), line);
            }
        }
    }
}
