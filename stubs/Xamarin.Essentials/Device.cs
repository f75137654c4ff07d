// Stand-in for Xamarin.Essentials MainThread, DeviceInfo, DevicePlatform, DeviceType, DeviceDisplay,
// AppInfo, Browser, PhoneDialer, FileSystem and Vibration on the headless device: main-thread work goes to
// Xamarin.Forms' dispatcher, and what would leave the app is written to the device log.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Xamarin.Essentials.Hosting;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static bool IsMainThread => !Xamarin.Forms.Device.IsInvokeRequired;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
            }
        }
    }

    public enum DeviceType
    {
        Unknown,
        Physical,
        Virtual
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _name;

        private DevicePlatform(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Only Android is defined here; Xamarin.Essentials also offers iOS, UWP, tvOS, watchOS,
        /// Tizen and Unknown, so comparisons against those cannot be written against this stub.
        /// </summary>
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);

        public bool Equals(DevicePlatform other) => string.Equals(_name, other._name, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _name?.GetHashCode() ?? 0;

        public override string ToString() => _name ?? string.Empty;
    }

    /// <summary>
    /// Manufacturer, Platform and DeviceType are fixed values here ("Unknown", Android, Virtual),
    /// whereas Xamarin.Essentials reads them from the running device.
    /// </summary>
    public static class DeviceInfo
    {
        public static string Model => RuntimeInformation.OSDescription;

        public static string Manufacturer => "Unknown";

        public static string Name => Environment.MachineName;

        public static string VersionString => Environment.OSVersion.Version.ToString();

        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceType DeviceType => DeviceType.Virtual;
    }

    /// <summary>The display; the app keeps its size in the "DeviceDisplay" preference.</summary>
    public static class DeviceDisplay
    {
    }

    public static class AppInfo
    {
        private static Assembly App => Xamarin.Forms.Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();

        public static string PackageName => App?.GetName().Name ?? string.Empty;

        public static string VersionString
        {
            get
            {
                var version = App?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                return version?.Split('+')[0] ?? App?.GetName().Version?.ToString() ?? string.Empty;
            }
        }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            DeviceHost.Log("browser", uri);
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }

            DeviceHost.Log("dial", number);
        }
    }

    public static class FileSystem
    {
        /// <summary>The app's private data folder: "files" in the device folder.</summary>
        public static string AppDataDirectory => System.IO.Path.Combine(DeviceHost.Folder, "files");
    }

    public static class Vibration
    {
        public static void Vibrate() => DeviceHost.Log("vibrate", "500 ms");
    }
}
