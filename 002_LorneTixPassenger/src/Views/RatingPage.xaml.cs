/*
 * Code-behind for a rating page that paints a background with gradient shadows at the top and
 * bottom edges on a Skia canvas and reports the trip image size in physical pixels to the view
 * model. The constructor reads display values saved in preferences and colors from page resources.
 * Layout changes of the grid push the pixel size, and each paint pass scales the shadow height by
 * the canvas pixel ratio. The back button is swallowed.
 */
using System;
using System.Globalization;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Prism.Mvvm;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RatingPage
    {
        private double _width;
        private double _height;
        /// <summary>
        /// Stays 1 when no display values were saved, so the sizes sent to the view model remain in
        /// layout units.
        /// </summary>
        private readonly double _density = 1;
        private readonly SKColor _startColor;
        private readonly SKColor _endColor;
        private readonly SKColor _backgroundColor;
        private readonly double _shadowHeight;
        private RatingPageViewModel ViewModel => (RatingPageViewModel)BindingContext;

        public RatingPage()
        {
            InitializeComponent();
            TripImageCtrl.CacheKeyFactory = new CacheKeyFactory();
            // The saved value is split on ';' and its first three parts are parsed as width,
            // height and density with the invariant culture, so a decimal point parses the same in
            // every locale. A value with fewer than three parts throws here.
            var deviceDisplay = Preferences.Get(nameof(DeviceDisplay), string.Empty);
            if (!string.IsNullOrWhiteSpace(deviceDisplay))
            {
                var displayValues = deviceDisplay.Split(';');
                _width = double.Parse(displayValues[0], CultureInfo.InvariantCulture);
                _height = double.Parse(displayValues[1], CultureInfo.InvariantCulture);
                _density = double.Parse(displayValues[2], CultureInfo.InvariantCulture);
            }

            GridCtrl.LayoutChanged += OnGridCtrlLayoutChanged;
            _startColor = ((Color)Resources["StartColor"]).ToSKColor();
            _endColor = ((Color)Resources["EndColor"]).ToSKColor();
            _backgroundColor = ((Color)Resources["BackgroundColor"]).ToSKColor();
            _shadowHeight = (OnPlatform<double>)Resources["ShadowHeight"];
        }

        /// <summary>
        /// Returning true consumes the back press, so the page stays open.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            //Do nothing
            return true;
        }

        private void OnGridCtrlLayoutChanged(object sender, EventArgs e)
        {
            // Converts layout units to pixels: a grid 360 units wide at density 3 gives 1080.
            ViewModel.TripImageSize = new Size(
            GridCtrl.Width * _density,
            TripImageCtrl.HeightRequest * _density);
        }

        private void OnPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            if (!(sender is SKCanvasView canvasView))
            { return; }

            var info = args.Info;
            var surface = args.Surface;

            var widthRatio = info.Width / canvasView.Width;

            // Pixels per layout unit vertically, for example 840 px over 320 units gives 2.625.
            var heightRatio = info.Height / canvasView.Height;
            var canvasRatio = Math.Min(widthRatio, heightRatio);

            var canvas = surface.Canvas;

            canvas.Clear();

            // The background fills the whole surface first so the shadow bands drawn next sit on
            // top of it.
            using (var paint = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Fill, Color = _backgroundColor })
            {
                canvas.DrawRect(new SKRect(0, 0, info.Width, info.Height), paint);
            }

            using (var paint = new SKPaint { IsAntialias = true })
            {
                paint.Shader = SKShader.CreateLinearGradient(new SKPoint(0, 0), new SKPoint(0, ToPixels(_shadowHeight, heightRatio)), new[] { _startColor, _endColor }, null, SKShaderTileMode.Clamp);
                canvas.DrawRect(new SKRect(0, 0, info.Width, ToPixels(_shadowHeight, heightRatio)), paint);
            }

            using (var paint = new SKPaint { IsAntialias = true })
            {
                // The colors are reversed from the top band so each band has the start color at
                // its outer edge.
                paint.Shader = SKShader.CreateLinearGradient(new SKPoint(0, info.Height - ToPixels(_shadowHeight, heightRatio)), new SKPoint(0, info.Height), new[] { _endColor, _startColor }, null, SKShaderTileMode.Clamp);
                canvas.DrawRect(new SKRect(0, info.Height - ToPixels(_shadowHeight, heightRatio), info.Width, info.Height), paint);
            }

        }

        private static int ToPixels(double value, double density)
        {
            // The cast truncates toward zero: 10 units at ratio 2.625 gives 26, not 26.25.
            return (int)(value * density);
        }
    }
}
