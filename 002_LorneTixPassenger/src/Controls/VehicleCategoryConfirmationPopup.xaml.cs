/*
 * Draws a confirmation popup's artwork on a SkiaSharp canvas and forwards its two button clicks to
 * bindable commands. Each paint converts device-independent sizes held in fields into pixels using
 * the ratio of canvas pixels to view size. It then layers a grey oval, a blue rounded rectangle, a
 * white curved-top panel and an SVG icon, in that order. The hardware back button is swallowed, so
 * the popup stays open until a button command acts.
 */
using Rg.Plugins.Popup.Pages;
using SkiaSharp.Views.Forms;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using Prism.Commands;

namespace LorneTix.Passenger.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleCategoryConfirmationPopup : PopupPage
    {
        /// <summary>
        /// Run by the button click handlers below; a null command makes its button do nothing.
        /// </summary>
        public DelegateCommand AcceptCommand { get; set; }
        public DelegateCommand DeclineCommand { get; set; }

        /// <summary>
        /// Corner radii in device-independent units, scaled separately by the x and y ratios when
        /// painting.
        /// </summary>
        int _rX = 15;
        int _rY = 15;

        /// <summary>
        /// The grey oval spans this far above and below yCenter, in device-independent units.
        /// </summary>
        double _halfBackEnvelopHeight = 22.5;
        /// <summary>
        /// Only Left and Right are used, as the blue rectangle's horizontal inset on each side.
        /// </summary>
        Thickness _letterMargin = new Thickness(9, 0);

        public VehicleCategoryConfirmationPopup()
        {
            InitializeComponent();
        }
        
        void OnAcceptButtonClicked(object sender, EventArgs e)
        {
            AcceptCommand?.Execute();
        }

        void OnDeclineButtonClicked(object sender, EventArgs e)
        {
            DeclineCommand?.Execute();
        }
        /// <summary>
        /// Everything is redrawn from scratch, and the SVG is reloaded from the assembly resource
        /// on each paint.
        /// </summary>
        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            var canvasView = sender as SKCanvasView;

            var info = args.Info;

            // Pixels per device-independent unit: for example, 1080 pixels across a 360-unit view
            // gives 3.
            var xscale = info.Width / canvasView.Width;
            var yscale = info.Height / canvasView.Height;

            var halfBackEnvelopHeight = ToPixels(_halfBackEnvelopHeight, yscale);



            var halfWidth = info.Width / 2f;

            var backEnvelopHeight = ToPixels(252, yscale);

            // The panel's top edge sits 252 units above the bottom, so with a 1500-pixel height
            // and a y ratio of 3, yCenter is 1500 − 756 = 744.
            var yCenter = info.Height - backEnvelopHeight;

            var canvas = args.Surface.Canvas;

            canvas.Clear();

            var svg = new SKSvg();
            using (var stream = GetType().Assembly.GetManifestResourceStream("LorneTix.Passenger.Resources.svgs.swap.svg"))
            {
                svg.Load(stream);
            }

            using var backgroundPaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = Color.FromHex("FFCFCFCF").ToSKColor(),
                IsAntialias = true
            };

            using var backEnvelopPaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = Color.White.ToSKColor(),
                IsAntialias = true
            };

            using var frontEnvelopPaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = Color.FromHex("FF47B7DF").ToSKColor(),
                IsAntialias = true
            };


            canvas.DrawOval(new SKRect(0, yCenter - halfBackEnvelopHeight, info.Width, yCenter + halfBackEnvelopHeight), backgroundPaint);

            var rect = new SKRect
            {
                Left = ToPixels(_letterMargin.Left, xscale),
                Top = 0,
                Right = info.Width - ToPixels(_letterMargin.Right, xscale),
                Bottom = info.Height
            };

            // The blue rectangle fills the full height, so the white panel drawn next covers its
            // lower part.
            canvas.DrawRoundRect(new SKRoundRect(rect, ToPixels(_rX, xscale), ToPixels(_rY, yscale)), frontEnvelopPaint);


            // The panel runs from yCenter down to the bottom edge across the full width, then
            // closes along the oval's lower arc.
            using var backEnvelopPath = new SKPath();
            backEnvelopPath.MoveTo(0, yCenter);
            backEnvelopPath.LineTo(0, info.Height);
            backEnvelopPath.LineTo(info.Width, info.Height);
            backEnvelopPath.LineTo(info.Width, yCenter);
            // Sweeping clockwise from 0 to 180 degrees goes through the bottom of the oval. The
            // panel's top follows that curve, so the whole grey oval stays visible above it.
            backEnvelopPath.ArcTo(new SKRect
            {
                Left = 0,
                Top = yCenter - halfBackEnvelopHeight,
                Right = info.Width,
                Bottom = yCenter + halfBackEnvelopHeight
            }, 0, 180, false);



            canvas.DrawPath(backEnvelopPath, backEnvelopPaint);



            var maxDimension = Math.Max(svg.Picture.CullRect.Width, svg.Picture.CullRect.Height);
            var svgScaleMatrix = SKMatrix.MakeScale(
                (float)xscale,
                (float)yscale);

            var svgMatrix = SKMatrix.MakeTranslation(
                halfWidth - ToPixels(svg.Picture.CullRect.Width, xscale) / 2f,
                yCenter - ToPixels(svg.Picture.CullRect.Height, yscale));

            // Applies the scale first and then the translation. The icon is centred horizontally,
            // with its scaled height ending at yCenter.
            SKMatrix.PostConcat(ref svgScaleMatrix, svgMatrix);

            canvas.DrawPicture(svg.Picture, ref svgScaleMatrix);

        }

        /// <summary>
        /// Truncates toward zero: 22.5 at a ratio of 3 gives 67, not 68.
        /// </summary>
        private int ToPixels(double value, double density)
        {
            return (int)(value * density);
        }

        /// <summary>
        /// These lifecycle and animation overrides only defer to the base popup behaviour.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

        }

        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
            
        }

        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();

        }

        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();

        }

        protected override void OnDisappearingAnimationEnd()
        {
            base.OnDisappearingAnimationEnd();
            
        }

        protected override Task OnAppearingAnimationBeginAsync()
        {
            return base.OnAppearingAnimationBeginAsync();
        }

        protected override Task OnAppearingAnimationEndAsync()
        {
            return base.OnAppearingAnimationEndAsync();
        }

        protected override Task OnDisappearingAnimationBeginAsync()
        {
            return base.OnDisappearingAnimationBeginAsync();
        }

        protected override Task OnDisappearingAnimationEndAsync()
        {
            return base.OnDisappearingAnimationEndAsync();
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the popup is not closed by it.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }


        /// <summary>
        /// Background taps keep the base popup behaviour.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();            
        }


    }
}
