// Stand-in for SkiaSharp.Views.Forms: SKCanvasView, a view painted on a SkiaSharp surface of its
// pixel size, with its paint and touch event arguments.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        public static readonly BindableProperty EnableTouchEventsProperty =
            BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

        private SKSurface _surface;
        private SKImageInfo _surfaceInfo;
        private bool _repaintPending;

        /// <summary>Pixels per device-independent unit of every canvas view.</summary>
        public static double Density { get; set; } = 1.0;

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public bool EnableTouchEvents
        {
            get { return (bool)GetValue(EnableTouchEventsProperty); }
            set { SetValue(EnableTouchEventsProperty, value); }
        }

        /// <summary>The size of the drawing surface in pixels.</summary>
        public SKSize CanvasSize => Width > 0 && Height > 0
            ? new SKSize(PixelSize(Width), PixelSize(Height))
            : SKSize.Empty;

        /// <summary>Asks for a repaint; repaints requested together are done once, on the main thread.</summary>
        public void InvalidateSurface()
        {
            if (_repaintPending)
            {
                return;
            }

            _repaintPending = true;
            Device.BeginInvokeOnMainThread(Repaint);
        }

        /// <summary>A finger on the canvas; reaches OnTouch only when EnableTouchEvents is set.</summary>
        public void SendTouch(SKTouchEventArgs e)
        {
            if (EnableTouchEvents)
            {
                OnTouch(e);
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            PaintSurface?.Invoke(this, e);
        }

        /// <summary>
        /// Empty here, unlike SkiaSharp.Views.Forms, where OnTouch raises the view's Touch event;
        /// this stub has no Touch event, so touches passed by SendTouch reach only subclasses that
        /// override this method.
        /// </summary>
        protected virtual void OnTouch(SKTouchEventArgs e)
        {
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }

        private void Repaint()
        {
            _repaintPending = false;
            var size = CanvasSize;
            var width = (int)size.Width;
            var height = (int)size.Height;
            if (width <= 0 || height <= 0)
            {
                return;
            }

            if (_surface == null || _surfaceInfo.Width != width || _surfaceInfo.Height != height)
            {
                _surface?.Dispose();
                _surfaceInfo = new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
                _surface = SKSurface.Create(_surfaceInfo);
            }

            OnPaintSurface(new SKPaintSurfaceEventArgs(_surface, _surfaceInfo));
            _surface.Canvas.Flush();
        }

        private static float PixelSize(double units)
        {
            return (float)Math.Round(units * Density);
        }
    }

    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    /// <summary>
    /// Only four actions here; SkiaSharp.Views.Forms also has Entered, Exited and WheelChanged,
    /// which this stub never produces.
    /// </summary>
    public enum SKTouchAction
    {
        Pressed,
        Moved,
        Released,
        Cancelled
    }

    public class SKTouchEventArgs : EventArgs
    {
        /// <summary>A touch of finger <paramref name="id"/> at <paramref name="location"/>, in canvas pixels.</summary>
        public SKTouchEventArgs(long id, SKTouchAction type, SKPoint location)
        {
            Id = id;
            ActionType = type;
            Location = location;
        }

        public long Id { get; }

        public SKTouchAction ActionType { get; }

        public SKPoint Location { get; }

        public bool Handled { get; set; }
    }

    public class SKBitmapImageSource : ImageSource
    {
        private SKBitmap _bitmap;

        public SKBitmap Bitmap
        {
            get { return _bitmap; }
            set
            {
                _bitmap = value;
                OnSourceChanged();
            }
        }

        public override bool IsEmpty => _bitmap == null;
    }

    public static class ColorExtensions
    {
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
    }
}
