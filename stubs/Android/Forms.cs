// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init and ExportRendererAttribute: headless
// platform services with one main thread (the main Looper), timers, HTTP streams and storage in
// the device folder.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Essentials.Hosting;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target)
            : base(handler, target)
        {
            ViewType = handler;
            RendererType = target;
        }

        internal Type ViewType { get; }

        internal Type RendererType { get; }
    }

    public static class Forms
    {
        /// <summary>The screen in pixels.</summary>
        public static Size ScreenSize { get; set; } = new Size(1080, 1920);

        /// <summary>Pixels per device-independent unit.</summary>
        public static double ScreenDensity { get; set; } = 3.0;

        /// <summary>
        /// Both arguments are ignored here, whereas the real Init keeps the activity as the Forms
        /// context; a main Looper is prepared on the calling thread when none exists.
        /// </summary>
        public static void Init(global::Android.Content.Context activity, Bundle bundle)
        {
            if (Looper.MainLooper == null)
            {
                Looper.PrepareMainLooper();
            }

            Device.PlatformServices = new PlatformServices();
            Device.Info = new ScreenInfo();
            // The idiom is always Phone in this stub, whereas the real Init picks phone, tablet or
            // TV from the device.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }

        private static void Post(Action action, long delayMillis) => new Handler(Looper.MainLooper).PostDelayed(action, delayMillis);

        private sealed class ScreenInfo : DeviceInfo
        {
            public override Size PixelScreenSize => ScreenSize;

            public override Size ScaledScreenSize => new Size(ScreenSize.Width / ScreenDensity, ScreenSize.Height / ScreenDensity);

            public override double ScalingFactor => ScreenDensity;
        }

        private sealed class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                var resources = new ResourceDictionary();
                void Add(string key, NamedSize size) => resources[key] = new Style(typeof(Label))
                {
                    Setters = { new Setter { Property = Label.FontSizeProperty, Value = FontSize(size) } }
                };
                Add(Device.Styles.TitleStyleKey, NamedSize.Title);
                Add(Device.Styles.SubtitleStyleKey, NamedSize.Subtitle);
                Add(Device.Styles.BodyStyleKey, NamedSize.Body);
                Add(Device.Styles.ListItemTextStyleKey, NamedSize.Default);
                Add(Device.Styles.ListItemDetailTextStyleKey, NamedSize.Small);
                Add(Device.Styles.CaptionStyleKey, NamedSize.Caption);
                return resources;
            }
        }

        /// <summary>Animation frames every 16 ms on the main thread while animations run.</summary>
        private sealed class FrameTicker : Ticker
        {
            private int _generation;

            protected override void EnableTimer()
            {
                var generation = Interlocked.Increment(ref _generation);
                void Frame()
                {
                    if (generation == Volatile.Read(ref _generation))
                    {
                        SendSignals();
                        Post(Frame, 16);
                    }
                }

                Post(Frame, 16);
            }

            protected override void DisableTimer() => Interlocked.Increment(ref _generation);
        }

        private static double FontSize(NamedSize size)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Medium:
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Large:
                case NamedSize.Title:
                    return 20;
                case NamedSize.Header:
                    return 22;
                default:
                    return 14;
            }
        }

        private sealed class PlatformServices : IPlatformServices
        {
            private static readonly HttpClient _http = new HttpClient();

            public bool IsInvokeRequired => Looper.MainLooper?.Thread != Thread.CurrentThread;

            /// <summary>
            /// Always Light in this stub; on Android the real value follows the device's dark theme
            /// setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => Post(action, 0);

            public Ticker CreateTicker() => new FrameTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            /// <summary>
            /// The element type and useOldSizes arguments are ignored in this stub, so a Button and
            /// a Label get the same size for each NamedSize.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => FontSize(size);

            public Color GetNamedColor(string name) => Color.Default;

            /// <summary>The body of a successful GET; an error status throws HttpRequestException.</summary>
            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                var response = await _http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => new FilesFolder(Path.Combine(DeviceHost.Folder, "files"));

            /// <summary>
            /// Only logs the link; the real Android services open it in a browser activity.
            /// </summary>
            public void OpenUriAction(Uri uri) => DeviceHost.Log("browser", uri.ToString());

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                var millis = (long)interval.TotalMilliseconds;
                void Tick()
                {
                    if (callback())
                    {
                        Post(Tick, millis);
                    }
                }

                Post(Tick, millis);
            }

            public void QuitApplication() => Looper.MainLooper?.Quit();

            /// <summary>
            /// Text views measure their text (0.55 of the font size a character, 1.3 of it a line,
            /// wrapped to the width); other views are small.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                string text;
                double fontSize;
                switch (view)
                {
                    case Label label:
                        text = label.FormattedText?.ToString() ?? label.Text;
                        fontSize = label.FontSize;
                        break;
                    case Button button:
                        text = button.Text;
                        fontSize = button.FontSize;
                        break;
                    case Entry entry:
                        text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text;
                        fontSize = entry.FontSize;
                        break;
                    case Editor editor:
                        text = string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text;
                        fontSize = editor.FontSize;
                        break;
                    case SearchBar searchBar:
                        text = string.IsNullOrEmpty(searchBar.Text) ? searchBar.Placeholder : searchBar.Text;
                        fontSize = searchBar.FontSize;
                        break;
                    case DatePicker datePicker:
                        text = datePicker.Date.ToString(datePicker.Format);
                        fontSize = datePicker.FontSize;
                        break;
                    case Picker picker:
                        text = picker.SelectedItem?.ToString() ?? picker.Title;
                        fontSize = picker.FontSize;
                        break;
                    default:
                        // Every other view, such as an Image or a Switch, gets 40 by 40 whatever
                        // its content or constraints.
                        return new SizeRequest(new Size(40, 40));
                }

                // Android measures the native widget; this stub estimates. A 14-unit Label "Hello"
                // under a 20-unit width limit gives 7.7 a character and 38.5 wide, so ceil(38.5 /
                // 20) = 2 rows, a request of 20 by 36.4 and a minimum of 7.7 by 18.2.
                var lines = (text ?? string.Empty).Split('\n');
                var charWidth = fontSize * 0.55;
                var width = Math.Max(1, lines.Max(l => l.Length)) * charWidth;
                var rows = 0.0;
                foreach (var line in lines)
                {
                    var lineWidth = Math.Max(1, line.Length) * charWidth;
                    rows += double.IsInfinity(widthConstraint) || widthConstraint <= 0 ? 1 : Math.Ceiling(lineWidth / widthConstraint);
                }

                if (!double.IsInfinity(widthConstraint) && widthConstraint > 0)
                {
                    width = Math.Min(width, widthConstraint);
                }

                return new SizeRequest(new Size(width, rows * fontSize * 1.3), new Size(Math.Min(width, charWidth), fontSize * 1.3));
            }
        }

        /// <summary>The app's private files: DEVICE_FOLDER/files.</summary>
        private sealed class FilesFolder : IIsolatedStorageFile
        {
            private readonly string _root;

            public FilesFolder(string root)
            {
                _root = root;
                Directory.CreateDirectory(root);
            }

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Full(path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }

            private string Full(string path) => Path.Combine(_root, path);
        }
    }
}
