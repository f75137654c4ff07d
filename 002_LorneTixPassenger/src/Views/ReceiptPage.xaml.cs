/*
 * Sizes and decorates a receipt page. The constructor reads a saved display density and four
 * resource values once. After each layout, the trip image's size is converted to pixels and handed
 * to the view model. A canvas is painted with a background colour plus a gradient shadow band at
 * its top and bottom. The layout handler casts BindingContext, so it must be a
 * ReceiptPageViewModel by the time layout runs.
 */
using System;
using System.Globalization;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptPage
    {
        private ReceiptPageViewModel ViewModel => (ReceiptPageViewModel)BindingContext;

        private double _width;
        private double _height;
        /// <summary>
        /// Stays 1 when no display preference is saved, so sizes then pass through unscaled.
        /// </summary>
        private readonly double _density = 1;

        private readonly SKColor _startColor;
        private readonly SKColor _endColor;
        private readonly SKColor _backgroundColor;
        private readonly double _shadowHeight;

        public ReceiptPage()
        {
            InitializeComponent();

            TripImageCtrl.CacheKeyFactory = new CacheKeyFactory();

            var deviceDisplay = Preferences.Get("DeviceDisplay", string.Empty);

            if (!string.IsNullOrWhiteSpace(deviceDisplay))
            {
                // Expects "width;height;density" as invariant-culture numbers; "1080;1920;2.5"
                // gives a density of 2.5.
                var deviceDisplayValues = deviceDisplay.Split(';');
                _width = double.Parse(deviceDisplayValues[0], CultureInfo.InvariantCulture);
                _height = double.Parse(deviceDisplayValues[1], CultureInfo.InvariantCulture);
                _density = double.Parse(deviceDisplayValues[2], CultureInfo.InvariantCulture);
            }

            ContainerCtrl.LayoutChanged += OnContainerCtrlLayoutChanged;

            _startColor = ((Color)Resources["StartColor"]).ToSKColor();
            _endColor = ((Color)Resources["EndColor"]).ToSKColor();
            _backgroundColor = ((Color)Resources["BackgroundColor"]).ToSKColor();
            // The OnPlatform resource converts to the value for the running platform.
            _shadowHeight = (OnPlatform<double>)Resources["ShadowHeight"];
        }

        private void OnContainerCtrlLayoutChanged(Object sender, EventArgs e)
        {
            // Converts layout units to pixels: a width of 360 and a HeightRequest of 200 at
            // density 3 give 1080×600.
            ViewModel.TripImageSize = new Size(ContainerCtrl.Width * _density, TripImageCtrl.HeightRequest * _density);
        }

        void OnPaintSurface (object sender, SKPaintSurfaceEventArgs args)
        {
            SKCanvasView canvasView = sender as SKCanvasView;
            if (canvasView == null)
            {
                return;
            }

            SKImageInfo info = args.Info;
            // Ratio of canvas pixels to layout units, used to turn the shadow height into pixels.
            double scaleX = info.Width / canvasView.Width;
            double scaleY = info.Height / canvasView.Height;

            SKCanvas canvas = args.Surface.Canvas;

            canvas.Clear();

            using (var paint = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                Color = _backgroundColor
            })
            {
                // Drawn first so that the shadow bands paint over it.
                canvas.DrawRect(new SKRect(0, 0, info.Width, info.Height), paint);
            }

            using (var paint = new SKPaint { IsAntialias = true })
            {
                // Top band fades from the start colour to the end colour. A shadow height of 8 at
                // scale 3 gives a 24-pixel band.
                paint.Shader = SKShader.CreateLinearGradient(new SKPoint(0, 0), new SKPoint(0, ToPixels(_shadowHeight, scaleY)), new[] { _startColor, _endColor }, null, SKShaderTileMode.Repeat);

                canvas.DrawRect(new SKRect(0, 0, info.Width, ToPixels(_shadowHeight, scaleY)), paint);
            }

            using (var paint = new SKPaint { IsAntialias = true })
            {
                // Bottom band mirrors the top one, with its colours reversed, so it fades toward
                // the edge.
                paint.Shader = SKShader.CreateLinearGradient(new SKPoint(0, info.Height - ToPixels(_shadowHeight, scaleY)), new SKPoint(0, info.Height), new[] { _endColor, _startColor }, null, SKShaderTileMode.Repeat);

                canvas.DrawRect(new SKRect(0, info.Height - ToPixels(_shadowHeight, scaleY), info.Width, info.Height), paint);
            }
        }

        static int ToPixels(double value, double density)
        {
            // Truncates toward zero: 2.5 × 3 = 7.5 becomes 7.
            return (int)(value * density);
        }
    }
}
