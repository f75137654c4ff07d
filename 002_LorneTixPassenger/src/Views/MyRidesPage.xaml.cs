using LorneTix.Passenger.ViewModels;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Globalization;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyRidesPage : ContentPage
    {
        double _width;
        double _height;
        /// <summary>
        /// Keeps 1.0 when no display preference is stored, so image sizes stay in units.
        /// </summary>
        readonly double _density = 1.0;
        double _tripImageHeight;

        SKColor _boderColor;

        MyRidesPageViewModel ViewModel =>
            (MyRidesPageViewModel)BindingContext;

        public MyRidesPage()
        {
            InitializeComponent();

            var deviceDisplay = Preferences.Get("DeviceDisplay", string.Empty);

            if (!string.IsNullOrWhiteSpace(deviceDisplay))
            {
                // The stored value is "width;height;density", parsed with the invariant culture so
                // that "2.75" reads the same in every locale. If there are fewer than three parts,
                // the indexing throws here.
                var hwd = deviceDisplay.Split(';');

                _width = double.Parse(hwd[0], CultureInfo.InvariantCulture);
                _height = double.Parse(hwd[1], CultureInfo.InvariantCulture);
                _density = double.Parse(hwd[2], CultureInfo.InvariantCulture);
            }

            _tripImageHeight = (double)Resources["TripImageHeight"];
            _boderColor = ((Xamarin.Forms.Color)Resources["BorderColor"]).ToSKColor();

            // Image size depends on the grid's laid-out width, which is known only after layout.
            CompletedRidesGridCtrl.LayoutChanged += OnGridLayoutChanged;
        }

        void OnGridLayoutChanged(object sender, EventArgs e)
        {
            if (sender is Grid grid && ViewModel != null)
            {
                // Converts the grid's units into pixels for the map image: (360 - 16) * 2.5 = 860
                // wide.
                ViewModel.TripImageSize = new Size(
                    (grid.Width - CompletedRidesListViewCtrl.Margin.HorizontalThickness) * _density,
                    _tripImageHeight * _density);
            }
        }

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKCanvasView canvasView = (SKCanvasView)sender;
            SKImageInfo info = args.Info;

            // Canvas pixels per device-independent unit, for example 1050 / 350 = 3. It is used to
            // convert the 1-unit stroke and the 3-unit corner radii into pixels.
            double xKoefficient = info.Width / canvasView.Width;
            double yKoefficient = info.Height / canvasView.Height;

            SKCanvas canvas = args.Surface.Canvas;

            canvas.Clear();

            using (SKPaint borderPaint = new SKPaint
            {
                Color = _boderColor,
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                StrokeWidth = (float)ToPixels(1, xKoefficient)
            })
            {
                canvas.DrawRoundRect(
                    new SKRoundRect(
                        new SKRect(0f, 0f, info.Width, info.Height),
                        (float)ToPixels(3, xKoefficient),
                        (float)ToPixels(3, yKoefficient)),
                    borderPaint);
            }
        }

        /// <summary>
        /// Truncates toward zero, so a factor below 1 gives 0: ToPixels(1, 0.9) is 0, and
        /// ToPixels(3, 2.75) is 8, not 8.25.
        /// </summary>
        static int ToPixels(double value, double density) =>
            (int)(value * density);
    }
}
