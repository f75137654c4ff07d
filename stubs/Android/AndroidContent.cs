// Stand-in for Android.Content, Android.Content.Res and Android.Util.DisplayMetrics: contexts
// whose services, cache folder, shared preferences and assets are the device folder's, and intents
// that start activities.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content.Res;
using Android.Locations;
using Android.OS;
using Android.Util;
using Android.Views.InputMethods;
using Xamarin.Essentials;
using Xamarin.Essentials.Hosting;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        SingleTop = 0x20000000
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string LocationService = "location";
        public const string NotificationService = "notification";

        public AssetManager Assets { get; } = new AssetManager();

        public Resources Resources { get; } = new Resources();

        /// <summary>DEVICE_FOLDER/cache, created when missing.</summary>
        public Java.IO.File CacheDir
        {
            get
            {
                var path = Path.Combine(DeviceHost.Folder, "cache");
                Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case InputMethodService:
                    return new InputMethodManager();
                case LocationService:
                    return new LocationManager();
                case NotificationService:
                    return new NotificationManager();
                default:
                    return null;
            }
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new SharedPreferences(name);

        /// <summary>
        /// An intent for an activity class creates it and runs OnCreate then OnResume on the main
        /// thread; any other intent leaves the app and is written to the device log.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            // An intent with only an action, such as the location settings one, opens nothing here
            // and is only logged; Android starts the matching activity of another app, or throws
            // ActivityNotFoundException when none exists.
            if (intent.ActivityType == null)
            {
                DeviceHost.Log("activity", intent.Action);
                return;
            }

            Action start = () =>
            {
                // Flags such as SingleTop are ignored, so every call makes a new activity, and
                // only OnCreate and OnResume run; Android would reuse a SingleTop activity already
                // on top, and it also runs OnStart.
                var activity = (Activity)Activator.CreateInstance(intent.ActivityType);
                activity.Intent = intent;
                activity.Create(null);
                activity.Resume();
            };
            // With no main looper, or one that has quit, the activity is created on the calling
            // thread before StartActivity returns, whereas Android always starts it later.
            if (Looper.MainLooper == null || !new Handler(Looper.MainLooper).Post(start))
            {
                start();
            }
        }
    }

    public class ContextWrapper : Context
    {
    }

    public class Intent : Java.Lang.Object
    {
        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            ActivityType = type;
        }

        public string Action { get; }

        public ActivityFlags Flags { get; private set; }

        public Bundle Extras { get; private set; }

        internal Type ActivityType { get; }

        public Intent PutExtras(Bundle extras)
        {
            Extras = Extras ?? new Bundle();
            Extras.PutAll(extras);
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);

        bool Commit();
    }

    /// <summary>A named preference store, kept by Xamarin.Essentials.Preferences under that name.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
    {
        private readonly string _name;
        private readonly List<KeyValuePair<string, string>> _pending = new List<KeyValuePair<string, string>>();

        public SharedPreferences(string name)
        {
            _name = name;
        }

        public ISharedPreferencesEditor Edit() => new SharedPreferences(_name);

        public ISharedPreferencesEditor PutString(string key, string value)
        {
            _pending.Add(new KeyValuePair<string, string>(key, value));
            return this;
        }

        public bool Commit()
        {
            foreach (var pair in _pending)
            {
                Preferences.Set(pair.Key, pair.Value, _name);
            }

            _pending.Clear();
            return true;
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's assets: the Assets folder beside the running program.</summary>
    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
    }

    public class Resources : Java.Lang.Object
    {
        /// <summary>The screen: Xamarin.Forms.Forms.ScreenSize and ScreenDensity.</summary>
        public DisplayMetrics DisplayMetrics => new DisplayMetrics();

        /// <summary>
        /// The file of a drawable or mipmap id of the app's Resource class:
        /// Resources/drawable/NAME.* (or mipmap) beside the running program; null when unknown.
        /// </summary>
        internal string FileOf(int id)
        {
            var resource = Activity.Current?.GetType().Assembly.GetTypes().FirstOrDefault(t => t.Name == "Resource" && !t.IsNested);
            foreach (var kind in new[] { "Drawable", "Mipmap" })
            {
                var field = resource?.GetNestedType(kind)?.GetFields(BindingFlags.Public | BindingFlags.Static)
                    .FirstOrDefault(f => f.IsLiteral && f.GetRawConstantValue() is int value && value == id);
                var folder = Path.Combine(AppContext.BaseDirectory, "Resources", kind.ToLowerInvariant());
                if (field != null && Directory.Exists(folder))
                {
                    return Directory.GetFiles(folder, field.Name + ".*").FirstOrDefault();
                }
            }

            return null;
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels => (int)Xamarin.Forms.Forms.ScreenSize.Width;

        public int HeightPixels => (int)Xamarin.Forms.Forms.ScreenSize.Height;

        public float Density => (float)Xamarin.Forms.Forms.ScreenDensity;
    }
}
