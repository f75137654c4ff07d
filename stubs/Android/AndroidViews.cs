// Stand-in for Android.Views, Android.Widget, Android.Text.InputTypes, Android.Graphics(.Drawables)
// and SkiaSharp.Views.Android: native widgets that keep the state the renderers give them.
using System;
using System.Globalization;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using SkiaSharp;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        private static readonly IBinder _windowToken = new Token();

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        /// <summary>All views are in the app's one window.</summary>
        public IBinder WindowToken => _windowToken;

        public Drawable Background { get; set; }

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        /// <summary>Takes the focus away from this view (or, for the window's decor view, from any view).</summary>
        public virtual void ClearFocus() => Xamarin.Forms.Platform.Android.Platform.ClearFocus(this);

        private sealed class Token : Java.Lang.Object, IBinder
        {
        }
    }

    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            DecorView = new DecorView(context);
        }

        public View DecorView { get; }
    }

    internal sealed class DecorView : View
    {
        public DecorView(Context context)
            : base(context)
        {
        }

        public override void ClearFocus() => Xamarin.Forms.Platform.Android.Platform.ClearFocus(null);
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context context)
            : base(context)
        {
        }

        public string Text { get; set; } = string.Empty;

        public Color TextColor { get; private set; } = Color.Black;

        public InputTypes InputType { get; set; } = InputTypes.ClassText;

        public void SetTextColor(Color color) => TextColor = color;
    }

    public class EditText : TextView
    {
        public EditText(Context context)
            : base(context)
        {
            Background = new UnderlineDrawable();
        }

        /// <summary>The underline an edit text draws as its background.</summary>
        private sealed class UnderlineDrawable : Drawable
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context)
            : base(context)
        {
            Background = new ColorDrawable(Color.Argb(255, 214, 215, 215));
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassText = 0x1,
        ClassNumber = 0x2,
        ClassPhone = 0x3,
        TextVariationUri = 0x10,
        TextVariationEmailAddress = 0x20,
        TextVariationPassword = 0x80,
        NumberFlagDecimal = 0x2000
    }
}

namespace Android.Graphics
{
    public readonly struct Color : IEquatable<Color>
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public static Color Transparent => new Color(0, 0, 0, 0);

        internal static Color Black => new Color(0, 0, 0, 255);

        public byte A { get; }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        public static Color Argb(int alpha, int red, int green, int blue) => new Color((byte)red, (byte)green, (byte)blue, (byte)alpha);

        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

        public bool Equals(Color other) => ToArgb() == other.ToArgb();

        public override bool Equals(object obj) => obj is Color other && Equals(other);

        public override int GetHashCode() => ToArgb();

        public static bool operator ==(Color left, Color right) => left.Equals(right);

        public static bool operator !=(Color left, Color right) => !left.Equals(right);

        public override string ToString() => "#" + ToArgb().ToString("X8", CultureInfo.InvariantCulture);
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            SrcAtop
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(SKBitmap bitmap)
        {
            SKBitmap = bitmap;
        }

        internal SKBitmap SKBitmap { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SKBitmap.Dispose();
            }
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Decodes the drawable with that id; null when the id or its picture is unknown.</summary>
        public static Bitmap DecodeResource(Resources res, int id)
        {
            // Ids resolve only through the Resource class of the assembly of the activity created
            // last, so every id gives null before any activity exists; Android resolves them from
            // the app's resources at any time.
            var file = res.FileOf(id);
            var bitmap = file == null ? null : SKBitmap.Decode(file);
            return bitmap == null ? null : new Bitmap(bitmap);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        /// <summary>The color the drawable is tinted with, if any.</summary>
        public Color? FilterColor { get; private set; }

        public PorterDuff.Mode? FilterMode { get; private set; }

        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
            FilterColor = color;
            FilterMode = mode;
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }
}

namespace SkiaSharp.Views.Android
{
    public static class AndroidExtensions
    {
        public static SKImage ToSKImage(this global::Android.Graphics.Bitmap bitmap) => SKImage.FromBitmap(bitmap.SKBitmap);
    }
}
