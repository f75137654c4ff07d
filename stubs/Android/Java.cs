// Stand-in for the Java classes of Mono.Android that the app uses: Java.Lang.Object, Java.IO.File
// over the real file system, Java.Math.BigDecimal and Java.Util.Currency.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Does nothing here; the real Java.Lang.Object releases its JNI handle on Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        private const UnixFileMode Readable = UnixFileMode.UserRead | UnixFileMode.GroupRead | UnixFileMode.OtherRead;
        private const UnixFileMode Writable = UnixFileMode.UserWrite | UnixFileMode.GroupWrite | UnixFileMode.OtherWrite;

        public File(string path)
        {
            Path = path ?? throw new ArgumentNullException(nameof(path));
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

        /// <summary>Creates this directory only; false when it exists or its parent does not.</summary>
        public bool Mkdir()
        {
            var parent = System.IO.Path.GetDirectoryName(AbsolutePath);
            if (Exists() || (parent != null && !Directory.Exists(parent)))
            {
                return false;
            }

            Directory.CreateDirectory(Path);
            return true;
        }

        public bool CanRead() => Exists() && (Mode() & UnixFileMode.UserRead) != 0;

        public bool CanWrite() => Exists() && (Mode() & UnixFileMode.UserWrite) != 0;

        public bool SetReadable(bool readable, bool ownerOnly) => SetMode(readable, ownerOnly ? UnixFileMode.UserRead : Readable);

        public bool SetWritable(bool writable, bool ownerOnly) => SetMode(writable, ownerOnly ? UnixFileMode.UserWrite : Writable);

        public override string ToString() => Path;

        private UnixFileMode Mode() => OperatingSystem.IsWindows() ? UnixFileMode.UserRead | UnixFileMode.UserWrite : System.IO.File.GetUnixFileMode(Path);

        private bool SetMode(bool on, UnixFileMode bits)
        {
            if (!Exists())
            {
                return false;
            }

            if (!OperatingSystem.IsWindows())
            {
                System.IO.File.SetUnixFileMode(Path, on ? Mode() | bits : Mode() & ~bits);
            }

            return true;
        }
    }
}

namespace Java.Math
{
    public class BigDecimal : Java.Lang.Object
    {
        private readonly string _text;

        private BigDecimal(string text)
        {
            _text = text;
        }

        /// <summary>The double's shortest decimal text, with ".0" for whole numbers.</summary>
        public static BigDecimal ValueOf(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                throw new FormatException("Infinite or NaN");
            }

            var text = value.ToString("R", CultureInfo.InvariantCulture);
            if (text.Contains('E'))
            {
                // Java keeps an exponent here (1e20 gives 1.0E+20), while this stub writes the
                // digits out as 100000000000000000000.0 and throws OverflowException past
                // decimal's range.
                text = decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }

            return new BigDecimal(text.Contains('.') ? text : text + ".0");
        }

        public override string ToString() => _text;
    }
}

namespace Java.Util
{
    public sealed class Currency : Java.Lang.Object
    {
        private static readonly Lazy<HashSet<string>> _known = new Lazy<HashSet<string>>(() =>
            CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Select(c => new RegionInfo(c.Name).ISOCurrencySymbol)
                .ToHashSet(StringComparer.Ordinal));

        private Currency(string code)
        {
            CurrencyCode = code;
        }

        public string CurrencyCode { get; }

        /// <summary>The ISO 4217 currency; throws for a code it does not know.</summary>
        public static Currency GetInstance(string currencyCode)
        {
            if (currencyCode == null)
            {
                throw new ArgumentNullException(nameof(currencyCode));
            }

            // With no culture data (one code or none found), any three capital letters pass here,
            // where Java's Currency throws for a code it does not know.
            var known = _known.Value.Count > 1 ? _known.Value.Contains(currencyCode) : Regex.IsMatch(currencyCode, "^[A-Z]{3}$");
            if (!known)
            {
                throw new ArgumentException("Unknown currency: " + currencyCode, nameof(currencyCode));
            }

            return new Currency(currencyCode);
        }

        public override string ToString() => CurrencyCode;
    }
}
