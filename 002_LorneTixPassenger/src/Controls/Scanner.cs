using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace LorneTix.Passenger.Controls
{
    /// <summary>
    /// The radar drawn over the map while a driver is sought: rings every RingDistance metres
    /// around the centre and a line in LineColor sweeping round once every two seconds between
    /// Start and Stop. SetRegion tells it how much of the map it covers, so the rings keep their
    /// ground distance after a zoom.
    /// </summary>
    public class Scanner : SKCanvasView
    {
        private const double RingDistance = 500d;
        private const double MetresPerDegree = 111320d;
        private const double DegreesPerFrame = 7.2d;

        public static readonly BindableProperty LineColorProperty =
            BindableProperty.Create(nameof(LineColor), typeof(Color), typeof(Scanner), Color.Aqua,
                propertyChanged: (bindable, oldValue, newValue) => ((Scanner)bindable).InvalidateSurface());

        private bool _running;
        private int _run;
        private double _angle;
        private float _regionWidth;
        private float _regionHeight;
        private float _regionTop;

        public Color LineColor
        {
            get => (Color)GetValue(LineColorProperty);
            set => SetValue(LineColorProperty, value);
        }

        /// <summary>
        /// Starts the sweep; a second Start while running changes nothing.
        /// </summary>
        public void Start()
        {
            if (_running)
                return;

            _running = true;
            var run = ++_run;
            Device.StartTimer(TimeSpan.FromMilliseconds(40), () =>
            {
                // A timer left from an earlier run ends once Stop or a later Start has replaced it.
                if (!_running || run != _run)
                    return false;

                _angle = (_angle + DegreesPerFrame) % 360d;
                InvalidateSurface();
                return true;
            });
        }

        /// <summary>
        /// Stops the sweep and clears the radar.
        /// </summary>
        public void Stop()
        {
            _running = false;
            InvalidateSurface();
        }

        /// <summary>
        /// The visible map: width and height in degrees of longitude and latitude (height is
        /// negative when north is up), and its left longitude and top latitude.
        /// </summary>
        public void SetRegion(float width, float height, float left, float top)
        {
            _regionWidth = width;
            _regionHeight = height;
            _regionTop = top;
            InvalidateSurface();
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);

            var canvas = e.Surface.Canvas;
            canvas.Clear();
            if (!_running)
                return;

            var info = e.Info;
            var center = new SKPoint(info.Width / 2f, info.Height / 2f);
            var radius = (float)Math.Sqrt(center.X * center.X + center.Y * center.Y);
            var color = new SKColor((byte)(LineColor.R * 255), (byte)(LineColor.G * 255), (byte)(LineColor.B * 255));

            using (var ringPaint = new SKPaint { Style = SKPaintStyle.Stroke, StrokeWidth = 2, IsAntialias = true, Color = color.WithAlpha(90) })
            {
                var step = RingStep(info.Width, radius);
                for (var r = step; r <= radius; r += step)
                    canvas.DrawCircle(center, r, ringPaint);
            }

            var radians = _angle * Math.PI / 180d;
            var end = new SKPoint(center.X + radius * (float)Math.Cos(radians), center.Y + radius * (float)Math.Sin(radians));

            // The trail behind the line fades from the line's colour to nothing over a quarter turn.
            using (var shader = SKShader.CreateSweepGradient(center,
                       new[] { SKColors.Transparent, SKColors.Transparent, color.WithAlpha(120) },
                       new[] { 0f, 0.75f, 1f }))
            using (var trailPaint = new SKPaint { Style = SKPaintStyle.Fill, IsAntialias = true })
            {
                canvas.Save();
                canvas.RotateDegrees((float)_angle, center.X, center.Y);
                trailPaint.Shader = shader;
                canvas.DrawCircle(center, radius, trailPaint);
                canvas.Restore();
            }

            using (var linePaint = new SKPaint { Style = SKPaintStyle.Stroke, StrokeWidth = 4, IsAntialias = true, Color = color })
            {
                canvas.DrawLine(center, end, linePaint);
            }
        }

        /// <summary>
        /// Pixels between rings: RingDistance at the region's scale, or a third of the radius while
        /// no region is known.
        /// </summary>
        private float RingStep(int widthInPixels, float radius)
        {
            if (_regionWidth <= 0)
                return radius / 3f;

            var latitude = (_regionTop + _regionHeight / 2f) * Math.PI / 180d;
            var metresAcross = _regionWidth * MetresPerDegree * Math.Cos(latitude);
            var step = (float)(RingDistance * widthInPixels / metresAcross);
            // Zoomed far out, rings closer than 8 pixels would fill the screen; they are spread out.
            return Math.Max(step, 8f);
        }
    }
}
