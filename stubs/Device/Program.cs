// Stand-in for the phone's screen and finger: reads the app's AndroidManifest.xml, starts the
// launcher activity on the main thread as Android does, then takes commands on standard input
// (tap, type, map, swipe, open, back, answer, screen, wait, quit) and prints the screen after each.
// Options: --folder <device folder> --prefs <preferences JSON to seed> --location <lat,lng>
//          --gps off --server <backend URL> --photo <picture the gallery offers> --manifest <file>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Application = Xamarin.Forms.Application;

namespace LorneTix.Device
{
    public static class Program
    {
        private static readonly List<object> Dialogs = new List<object>();
        private static long _logOffset;

        public static int Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                options[args[i].TrimStart('-')] = args[i + 1];
            }

            SetEnvironment(options, "folder", "DEVICE_FOLDER");
            SetEnvironment(options, "location", "DEVICE_LOCATION");
            SetEnvironment(options, "gps", "DEVICE_GPS");
            SetEnvironment(options, "server", "DEVICE_SERVER_URL");
            SetEnvironment(options, "photo", "DEVICE_PHOTO");
            if (options.TryGetValue("prefs", out var prefs))
            {
                Seed(prefs);
            }

            var log = Path.Combine(Xamarin.Essentials.Hosting.DeviceHost.Folder, "device.log");
            _logOffset = File.Exists(log) ? new FileInfo(log).Length : 0;

            var manifest = options.TryGetValue("manifest", out var m) ? m : Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            var launcher = LauncherActivity(manifest);

            var started = new ManualResetEventSlim();
            var mainThread = new Thread(() =>
            {
                Looper.PrepareMainLooper();
                started.Set();
                Looper.Loop();
            }) { Name = "main" };
            mainThread.Start();
            started.Wait();

            OnMain(() =>
            {
                // Xamarin.Forms on Android answers these two signals by showing native dialogs.
                // Here each alert or action sheet is only added to Dialogs and printed as text.
                // App code that awaits it stays suspended until an "answer" command sets its
                // result.
                MessagingCenter.Subscribe<Page, AlertArguments>(Dialogs, Page.AlertSignalName, (page, alert) => Dialogs.Add(alert));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(Dialogs, Page.ActionSheetSignalName, (page, sheet) => Dialogs.Add(sheet));
                var context = Android.App.Application.Context;
                context.StartActivity(new Intent(context, launcher));
            });

            // The first screen is printed as soon as the app shows a page.
            for (var i = 0; i < 100 && !Activity.IsFinished && OnMain(() => Screen.CurrentPage() == null); i++)
            {
                Settle(100);
            }

            Print();

            string line;
            while (!Activity.IsFinished && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }

                var space = line.IndexOf(' ');
                var verb = space < 0 ? line : line.Substring(0, space);
                var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
                if (verb == "quit")
                {
                    break;
                }

                string answer = null;
                if (verb == "wait")
                {
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest.Length == 0 ? "1" : rest, CultureInfo.InvariantCulture)));
                }
                else if (verb != "screen")
                {
                    answer = OnMain(() => Run(verb, rest));
                    Settle(1000);
                }

                if (answer != null)
                {
                    Console.WriteLine("! " + answer);
                }

                Print();
            }

            if (Activity.IsFinished)
            {
                Console.WriteLine("app closed");
                Console.WriteLine("--");
            }

            Looper.MainLooper.Quit();
            return 0;
        }

        private static void SetEnvironment(Dictionary<string, string> options, string option, string variable)
        {
            if (options.TryGetValue(option, out var value))
            {
                Environment.SetEnvironmentVariable(variable, option == "folder" || option == "photo" ? Path.GetFullPath(value) : value);
            }
        }

        /// <summary>Copies the settings of a JSON object file into the app's preferences.</summary>
        private static void Seed(string file)
        {
            using var document = JsonDocument.Parse(File.ReadAllText(file));
            foreach (var property in document.RootElement.EnumerateObject())
            {
                var value = property.Value;
                switch (value.ValueKind)
                {
                    case JsonValueKind.True:
                    case JsonValueKind.False:
                        Preferences.Set(property.Name, value.GetBoolean());
                        break;
                    case JsonValueKind.Number when value.TryGetInt32(out var number):
                        Preferences.Set(property.Name, number);
                        break;
                    case JsonValueKind.Number:
                        Preferences.Set(property.Name, value.GetDouble());
                        break;
                    default:
                        Preferences.Set(property.Name, value.ToString());
                        break;
                }
            }
        }

        private static Type LauncherActivity(string manifest)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            // Android launchers pick an activity whose intent filter has both the MAIN action and
            // the LAUNCHER category. Here the first activity with a MAIN action is taken, and the
            // category is not checked.
            var activity = XDocument.Load(manifest).Descendants("activity").First(a => a.Descendants("action")
                .Any(x => (string)x.Attribute(android + "name") == "android.intent.action.MAIN"));
            var name = (string)activity.Attribute(android + "name");
            var assembly = Assembly.Load("LorneTix.Passenger.Droid");
            return assembly.GetType(name, true);
        }

        /// <summary>Runs work on the main thread and waits for it.</summary>
        private static T OnMain<T>(Func<T> work)
        {
            var done = new TaskCompletionSource<T>();
            new Handler(Looper.MainLooper).Post(() =>
            {
                try
                {
                    done.SetResult(work());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            try
            {
                return done.Task.Wait(TimeSpan.FromSeconds(30)) ? done.Task.Result : default;
            }
            catch (AggregateException e)
            {
                Console.WriteLine("! " + e.InnerException?.Message);
                return default;
            }
        }

        private static void OnMain(Action work) => OnMain(() => { work(); return 0; });

        /// <summary>Lets the app's posted work and short timers run before the screen is read.</summary>
        private static void Settle(int milliseconds) => Thread.Sleep(milliseconds);

        private static string Run(string verb, string rest)
        {
            switch (verb)
            {
                case "tap":
                    return Screen.Tap(Dialogs, rest);
                case "type":
                    return Screen.Type(rest);
                case "back":
                    return Screen.Back();
                case "map":
                    return Screen.MoveMap(rest);
                case "scroll":
                    return Screen.Scroll();
                case "answer":
                    return Screen.Answer(Dialogs, rest);
                case "swipe":
                    return Screen.Swipe(rest);
                case "open":
                    return Screen.Open(rest);
                default:
                    return "unknown command: " + verb;
            }
        }

        private static void Print()
        {
            if (Activity.IsFinished)
            {
                return;
            }

            var text = OnMain(() => Screen.Describe(Dialogs)) ?? string.Empty;
            var output = new StringBuilder(text);
            var log = Path.Combine(Xamarin.Essentials.Hosting.DeviceHost.Folder, "device.log");
            if (File.Exists(log))
            {
                using var stream = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                if (stream.Length > _logOffset)
                {
                    stream.Seek(_logOffset, SeekOrigin.Begin);
                    using var reader = new StreamReader(stream);
                    foreach (var entry in reader.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries))
                    {
                        output.AppendLine("device: " + entry.TrimEnd('\r'));
                    }

                    _logOffset = stream.Length;
                }
            }

            Console.Write(output.ToString());
            Console.WriteLine("--");
            Console.Out.Flush();
        }
    }
}
