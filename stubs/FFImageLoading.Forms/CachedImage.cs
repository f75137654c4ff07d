// Stand-in for FFImageLoading.Forms: CachedImage (an image view that loads its source off the main
// thread, with placeholders, transformations and caching), ImageSourceConverter, ICacheKeyFactory
// and EmbeddedResourceImageSource.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using SkiaSharp;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    /// <summary>
    /// This stub raises none of the Success, Error or Finish events that the FFImageLoading
    /// CachedImage offers. Load results show only through IsLoading and the ShownSource,
    /// LoadedBytes and HasError properties, which are this stub's own.
    /// </summary>
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage), null,
                propertyChanged: (bindable, oldValue, newValue) => ((CachedImage)bindable).Reload());

        public static readonly BindableProperty AspectProperty =
            BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

        public static readonly BindableProperty CacheTypeProperty =
            BindableProperty.Create(nameof(CacheType), typeof(CacheType?), typeof(CachedImage), null);

        public static readonly BindableProperty DownsampleToViewSizeProperty =
            BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty LoadingPlaceholderProperty =
            BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage), null);

        public static readonly BindableProperty ErrorPlaceholderProperty =
            BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage), null);

        public static readonly BindableProperty CacheKeyFactoryProperty =
            BindableProperty.Create(nameof(CacheKeyFactory), typeof(ICacheKeyFactory), typeof(CachedImage), null);

        private static readonly BindablePropertyKey IsLoadingPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsLoading), typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty IsLoadingProperty = IsLoadingPropertyKey.BindableProperty;

        private CancellationTokenSource _cancellation;
        private int _generation;

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Aspect Aspect
        {
            get { return (Aspect)GetValue(AspectProperty); }
            set { SetValue(AspectProperty, value); }
        }

        public CacheType? CacheType
        {
            get { return (CacheType?)GetValue(CacheTypeProperty); }
            set { SetValue(CacheTypeProperty, value); }
        }

        public bool DownsampleToViewSize
        {
            get { return (bool)GetValue(DownsampleToViewSizeProperty); }
            set { SetValue(DownsampleToViewSizeProperty, value); }
        }

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource LoadingPlaceholder
        {
            get { return (ImageSource)GetValue(LoadingPlaceholderProperty); }
            set { SetValue(LoadingPlaceholderProperty, value); }
        }

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource ErrorPlaceholder
        {
            get { return (ImageSource)GetValue(ErrorPlaceholderProperty); }
            set { SetValue(ErrorPlaceholderProperty, value); }
        }

        public ICacheKeyFactory CacheKeyFactory
        {
            get { return (ICacheKeyFactory)GetValue(CacheKeyFactoryProperty); }
            set { SetValue(CacheKeyFactoryProperty, value); }
        }

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            private set { SetValue(IsLoadingPropertyKey, value); }
        }

        public List<ITransformation> Transformations { get; set; } = new List<ITransformation>();

        /// <summary>What the view shows: Source once loaded, LoadingPlaceholder while loading, ErrorPlaceholder after a failure.</summary>
        public ImageSource ShownSource { get; private set; }

        /// <summary>The shown image as PNG bytes, null while there is none.</summary>
        public byte[] LoadedBytes { get; private set; }

        /// <summary>True when the last load of Source failed.</summary>
        public bool HasError { get; private set; }

        /// <summary>Turns loaded bytes into a bitmap; null or an exception means they are no image.</summary>
        protected virtual SKBitmap Decode(byte[] data, Size requestedSize)
        {
            return SKBitmap.Decode(data);
        }

        private void Reload()
        {
            _cancellation?.Cancel();
            _cancellation = new CancellationTokenSource();
            var generation = ++_generation;
            var token = _cancellation.Token;
            if (Source == null)
            {
                Show(null, null, false);
                IsLoading = false;
                return;
            }

            IsLoading = true;
            Show(LoadingPlaceholder, null, false);
            // Started once the caller has finished setting up the view (transformations, placeholders).
            Device.BeginInvokeOnMainThread(() =>
            {
                if (generation == _generation)
                {
                    _ = RunAsync(generation, token);
                }
            });
        }

        private async Task RunAsync(int generation, CancellationToken token)
        {
            var source = Source;
            var loadingPlaceholder = LoadingPlaceholder;
            var errorPlaceholder = ErrorPlaceholder;
            var key = CacheKeyFactory?.GetKey(source, BindingContext);
            var request = new Request(this);
            if (loadingPlaceholder != null)
            {
                _ = LoadOrNullAsync(request, loadingPlaceholder, null, token).ContinueWith(t => Apply(generation, () =>
                {
                    if (IsLoading && t.Result != null)
                    {
                        Show(loadingPlaceholder, t.Result, false);
                    }
                }), TaskScheduler.Default);
            }

            try
            {
                var data = await Task.Run(() => request.LoadAsync(source, key, token));
                Apply(generation, () =>
                {
                    Show(source, data, false);
                    IsLoading = false;
                });
            }
            catch (Exception) when (!token.IsCancellationRequested)
            {
                var data = errorPlaceholder == null ? null : await LoadOrNullAsync(request, errorPlaceholder, null, token);
                Apply(generation, () =>
                {
                    Show(errorPlaceholder, data, true);
                    IsLoading = false;
                });
            }
            catch (Exception)
            {
            }
        }

        private static async Task<byte[]> LoadOrNullAsync(Request request, ImageSource source, string key, CancellationToken token)
        {
            try
            {
                return await Task.Run(() => request.LoadAsync(source, key, token));
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void Apply(int generation, Action action)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (generation == _generation)
                {
                    action();
                }
            });
        }

        private void Show(ImageSource source, byte[] data, bool error)
        {
            var changed = ShownSource != source || LoadedBytes != data;
            ShownSource = source;
            LoadedBytes = data;
            if (changed)
            {
                OnPropertyChanged(nameof(ShownSource));
                OnPropertyChanged(nameof(LoadedBytes));
            }

            if (HasError != error)
            {
                HasError = error;
                OnPropertyChanged(nameof(HasError));
            }
        }

        /// <summary>The view's settings taken on the main thread for one load.</summary>
        private sealed class Request
        {
            private readonly CachedImage _view;
            private readonly CacheType? _cacheType;
            private readonly Size _size;
            private readonly bool _downsample;
            private readonly ITransformation[] _transformations;

            public Request(CachedImage view)
            {
                _view = view;
                _cacheType = view.CacheType;
                _size = new Size(view.WidthRequest, view.HeightRequest);
                _downsample = view.DownsampleToViewSize;
                _transformations = (view.Transformations ?? new List<ITransformation>()).Where(t => t != null).ToArray();
            }

            public async Task<byte[]> LoadAsync(ImageSource source, string key, CancellationToken token)
            {
                key = key ?? ImageService.DefaultKey(source);
                if (key != null)
                {
                    key += string.Concat(_transformations.Select(t => "|" + t.Key)) + $"|{_downsample}|{_size.Width}x{_size.Height}|{_view.GetType().FullName}";
                }

                var useMemory = _cacheType != Cache.CacheType.Disk && _cacheType != Cache.CacheType.None;
                if (key != null && useMemory && ImageService.Instance.TryGetFromMemory(key, out var cached))
                {
                    return cached;
                }

                var raw = await ImageService.Instance.LoadBytesAsync(source, _cacheType, token);
                token.ThrowIfCancellationRequested();
                var bitmap = _view.Decode(raw, _size) ?? throw new FormatException("The data is no image.");
                try
                {
                    if (_downsample)
                    {
                        bitmap = Swap(bitmap, Downsample(bitmap));
                    }

                    foreach (var transformation in _transformations)
                    {
                        bitmap = Swap(bitmap, transformation.Transform(bitmap));
                    }

                    // Unlike FFImageLoading, whose memory cache keeps decoded platform images,
                    // this stub re-encodes the transformed bitmap with SkiaSharp and both caches
                    // and shows the result as PNG bytes.
                    byte[] data;
                    using (var image = SKImage.FromBitmap(bitmap))
                    using (var png = image.Encode(SKEncodedImageFormat.Png, 100))
                    {
                        data = png.ToArray();
                    }

                    if (key != null && useMemory)
                    {
                        ImageService.Instance.AddToMemory(key, data);
                    }

                    return data;
                }
                finally
                {
                    bitmap.Dispose();
                }
            }

            private SKBitmap Downsample(SKBitmap bitmap)
            {
                var scaleX = _size.Width > 0 ? _size.Width / bitmap.Width : double.MaxValue;
                var scaleY = _size.Height > 0 ? _size.Height / bitmap.Height : double.MaxValue;
                var scale = Math.Min(scaleX, scaleY);
                if (scale >= 1)
                {
                    return bitmap;
                }

                var info = new SKImageInfo(Math.Max(1, (int)Math.Round(bitmap.Width * scale)), Math.Max(1, (int)Math.Round(bitmap.Height * scale)));
                return bitmap.Resize(info, SKFilterQuality.Medium) ?? bitmap;
            }

            private static SKBitmap Swap(SKBitmap old, SKBitmap next)
            {
                if (next != null && next != old)
                {
                    old.Dispose();
                    return next;
                }

                return old;
            }
        }
    }

    public interface ICacheKeyFactory
    {
        string GetKey(ImageSource imageSource, object bindingContext);
    }

    /// <summary>Strings as image sources: an absolute URI (http, resource) or a file name or path.</summary>
    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? null : (ImageSource)value.Trim();
        }
    }

    public class EmbeddedResourceImageSource : ImageSource
    {
        public EmbeddedResourceImageSource(string resourceName, Assembly assembly)
        {
            ResourceName = resourceName;
            Assembly = assembly;
        }

        public string ResourceName { get; }

        public Assembly Assembly { get; }

        public override bool IsEmpty => string.IsNullOrEmpty(ResourceName) || Assembly == null;
    }
}
