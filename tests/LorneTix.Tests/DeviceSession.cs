using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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

        private readonly Process _server;
        private readonly string _deviceArguments;
        private Process _device;
        private readonly StringBuilder _serverOutput = new StringBuilder();

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "lornetix-test-" + Guid.NewGuid().ToString("N"));
        public string ServerUrl { get; }
        public string Screen { get; private set; }

        /// <param name="deviceOptions">More options of the device program, e.g. "--gps off".</param>
        /// <param name="serverArguments">More options for the backend stand-in, e.g. "--search-seconds 3".</param>
        public DeviceSession(Action<string> prepareServerData = null, string deviceOptions = null, string serverArguments = null)
        {
            var port = FreePort();
            ServerUrl = $"http://127.0.0.1:{port}";
            var data = Path.Combine(Folder, "server-data");
            CopyFolder(Path.Combine(Root, "stubs", "Server", "data"), data);
            prepareServerData?.Invoke(data);

            _server = Start(Build("stubs/Server", "LorneTix.Server.dll"), $"--urls {ServerUrl} --data \"{data}\" {serverArguments}");
            _server.OutputDataReceived += (s, e) => { lock (_serverOutput) _serverOutput.AppendLine(e.Data); };
            _server.BeginOutputReadLine();
            WaitForServer();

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

        /// <summary>A line typed on the backend's console.</summary>
        public void ServerCommand(string line)
        {
            _server.StandardInput.WriteLine(line);
            _server.StandardInput.Flush();
        }

        public string DeviceFolder => Path.Combine(Folder, "device");

        /// <summary>What the backend stand-in printed: SMS codes and the like.</summary>
        public string ServerOutput { get { lock (_serverOutput) return _serverOutput.ToString(); } }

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

        private void WaitForServer()
        {
            using var client = new System.Net.Http.HttpClient();
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    client.GetAsync(ServerUrl + "/").Wait();
                    return;
                }
                catch (AggregateException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static void CopyFolder(string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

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
            foreach (var process in new[] { _device, _server })
            {
                try
                {
                    if (!process.HasExited)
                    {
                        process.Kill(true);
                    }
                }
                catch (InvalidOperationException)
                {
                }
            }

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
