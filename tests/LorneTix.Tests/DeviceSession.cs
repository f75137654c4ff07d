using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace LorneTix.Tests
{
    /// <summary>
    /// The program as the README starts it: the backend stand-in on a free loopback port and the
    /// app on the device stand-in, with its preferences pointed at the backend. Commands go to the
    /// device's standard input; each answer is the screen it prints, up to its "--" line.
    /// </summary>
    public sealed class DeviceSession : IDisposable
    {
        private static readonly string Root = FindRoot();
        private static readonly string Configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;

        private readonly RideTests.StandIn _server;
        private readonly string _deviceArguments;
        private Process _device;

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "lornetix-test-" + Guid.NewGuid().ToString("N"));
        public string ServerUrl => _server.Url;
        public string Screen { get; private set; }

        /// <param name="deviceOptions">More options of the device program, e.g. "--gps off".</param>
        /// <param name="searchSeconds">How long the backend stand-in searches for a driver.</param>
        public DeviceSession(Action<string> prepareServerData = null, string deviceOptions = null, int searchSeconds = 180)
        {
            _server = new RideTests.StandIn(searchSeconds, prepareServerData);

            Directory.CreateDirectory(Folder);
            var prefs = Path.Combine(Folder, "prefs.json");
            File.WriteAllText(prefs, "{ \"ServerUrl\": \"" + ServerUrl + "/\", \"LocalEnvironmentUrl\": \"" + ServerUrl + "/\", " +
                "\"AssetsUrl\": \"" + ServerUrl + "/passengerappassets\", \"GoogleMapsUrl\": \"" + ServerUrl + "/maps\", \"StripeUrl\": \"" + ServerUrl + "\" }");
            _deviceArguments = $"--folder \"{Path.Combine(Folder, "device")}\" --prefs \"{prefs}\" --server {ServerUrl} --location 37.9838,23.7275 " + deviceOptions;
            _device = Start(Build("stubs/Device", "LorneTix.Device.dll"), _deviceArguments);
            Screen = ReadScreen();
        }

        /// <summary>Closes the app and starts it again on the same device.</summary>
        public string Restart()
        {
            _device.Kill(true);
            _device.WaitForExit();
            _device = Start(Build("stubs/Device", "LorneTix.Device.dll"), _deviceArguments);
            return Screen = ReadScreen();
        }

        /// <summary>A line typed on the backend's console, once it gives its answer.</summary>
        public void ServerCommand(string line, string answer) => _server.Command(line, answer);

        public string DeviceFolder => Path.Combine(Folder, "device");

        /// <summary>What the backend stand-in printed: SMS codes and the like.</summary>
        public string ServerOutput => _server.Output;

        public bool HasExited => _device.WaitForExit(0);

        public string Send(string command)
        {
            _device.StandardInput.WriteLine(command);
            _device.StandardInput.Flush();
            return Screen = ReadScreen();
        }

        /// <summary>Waits, a second at a time, until the screen shows the text or the time is up.</summary>
        public string WaitFor(string text, int seconds = 30)
        {
            for (var i = 0; i < seconds && !Screen.Contains(text) && !HasExited; i++)
            {
                Send("wait 1");
            }

            return Screen;
        }

        private string ReadScreen()
        {
            var screen = new StringBuilder();
            var read = Task.Run(() =>
            {
                string line;
                while ((line = _device.StandardOutput.ReadLine()) != null && line != "--")
                {
                    screen.AppendLine(line);
                }
            });
            if (!read.Wait(TimeSpan.FromSeconds(90)))
            {
                throw new TimeoutException("The device printed no screen: " + screen);
            }

            return screen.ToString();
        }

        private static Process Start(string dll, string arguments)
        {
            var info = new ProcessStartInfo("dotnet", $"\"{dll}\" {arguments}")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = false,
                UseShellExecute = false,
            };
            return Process.Start(info);
        }

        private static string Build(string project, string dll) => Path.Combine(Root, project, "bin", Configuration, "net10.0", dll);

        private static string FindRoot()
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "LorneTix.sln")))
            {
                folder = folder.Parent;
            }

            return folder.FullName;
        }

        public void Dispose()
        {
            try
            {
                if (!_device.HasExited)
                {
                    _device.Kill(true);
                }
            }
            catch (InvalidOperationException)
            {
            }

            _server.Dispose();

            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
