// Stand-in for Xamarin.Forms.GoogleMaps: Map, MapType, MapStyle, UiSettings and the map event args.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.GoogleMaps
{
    public enum MapType
    {
        Street,
        Satellite,
        Hybrid,
        None,
        Terrain
    }

    public sealed class MapStyle
    {
        private MapStyle(string json)
        {
            JsonStyle = json;
        }

        public string JsonStyle { get; }

        public static MapStyle FromJson(string json) => new MapStyle(json ?? throw new ArgumentNullException(nameof(json)));
    }

    /// <summary>
    /// Only two of the library's UiSettings switches are here. The library also has compass,
    /// gesture and map toolbar settings.
    /// </summary>
    public sealed class UiSettings
    {
        public bool ZoomControlsEnabled { get; set; } = true;

        public bool MyLocationButtonEnabled { get; set; } = true;
    }

    public sealed class PinClickedEventArgs : EventArgs
    {
        internal PinClickedEventArgs(Pin pin)
        {
            Pin = pin;
        }

        public Pin Pin { get; }

        public bool Handled { get; set; }
    }

    public sealed class MapClickedEventArgs : EventArgs
    {
        internal MapClickedEventArgs(Position point)
        {
            Point = point;
        }

        public Position Point { get; }
    }

    public sealed class CameraIdledEventArgs : EventArgs
    {
        public CameraIdledEventArgs(CameraPosition position)
        {
            Position = position;
        }

        public CameraPosition Position { get; }
    }

    /// <summary>Where the camera looks: the target sits at the centre of the padded map.</summary>
    public sealed class CameraPosition
    {
        public CameraPosition(Position target)
        {
            Target = target;
        }

        public Position Target { get; }
    }

    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        public static readonly BindableProperty MyLocationEnabledProperty = BindableProperty.Create(nameof(MyLocationEnabled), typeof(bool), typeof(Map), false);

        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Map), default(Thickness),
            propertyChanged: (b, o, n) => ((Map)b).OnViewportChanged());

        public static readonly BindableProperty MapStyleProperty = BindableProperty.Create(nameof(MapStyle), typeof(MapStyle), typeof(Map));

        private MapSpan _camera;

        public event EventHandler<PinClickedEventArgs> PinClicked;

        public event EventHandler<MapClickedEventArgs> MapClicked;

        public event EventHandler<CameraIdledEventArgs> CameraIdled;

        public MapType MapType
        {
            get => (MapType)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public bool MyLocationEnabled
        {
            get => (bool)GetValue(MyLocationEnabledProperty);
            set => SetValue(MyLocationEnabledProperty, value);
        }

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        public MapStyle MapStyle
        {
            get => (MapStyle)GetValue(MapStyleProperty);
            set => SetValue(MapStyleProperty, value);
        }

        public UiSettings UiSettings { get; } = new UiSettings();

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public IList<Polyline> Polylines { get; } = new ObservableCollection<Polyline>();

        public MapRegion Region { get; private set; }

        public CameraPosition CameraPosition => _camera == null ? null : new CameraPosition(_camera.Center);

        /// <summary>
        /// animate is ignored, and the region and CameraIdled follow at once, where the library
        /// moves the native camera, animated by default.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan, bool animate = true)
        {
            _camera = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
            OnViewportChanged();
        }

        public bool SendPinClicked(Pin pin)
        {
            var args = new PinClickedEventArgs(pin);
            PinClicked?.Invoke(this, args);
            return args.Handled;
        }

        public void SendMapClicked(Position point)
        {
            MapClicked?.Invoke(this, new MapClickedEventArgs(point));
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            OnViewportChanged();
        }

        private void OnViewportChanged()
        {
            if (_camera == null)
            {
                return;
            }

            Region = ComputeRegion(_camera, Width, Height, Padding);
            OnPropertyChanged(nameof(Region));
            // Here CameraIdled is raised on every move, size change or padding change once a
            // camera is set, where the library raises it when the native camera stops.
            Device.BeginInvokeOnMainThread(() => CameraIdled?.Invoke(this, new CameraIdledEventArgs(new CameraPosition(_camera.Center))));
        }

        // The camera target sits at the centre of the padded area and the radius fits its shorter side;
        // the visible region then runs out to the view's edges, padding included.
        private static MapRegion ComputeRegion(MapSpan span, double width, double height, Thickness padding)
        {
            if (width <= 0 || height <= 0)
            {
                width = height = 1;
                padding = default(Thickness);
            }

            var innerWidth = Math.Max(1, width - padding.HorizontalThickness);
            var innerHeight = Math.Max(1, height - padding.VerticalThickness);
            // Region is a flat estimate at 111320 m per degree, not the native projection. For
            // example, a radius of 1000 m on a 200 by 400 view without padding gives 10 m per
            // unit, so north lies 200 × 10 / 111320 ≈ 0.018 degrees above the centre.
            var metersPerUnit = 2 * span.Radius.Meters / Math.Min(innerWidth, innerHeight);
            var targetX = padding.Left + innerWidth / 2;
            var targetY = padding.Top + innerHeight / 2;

            var latPerMeter = 1 / Distance.MetersPerDegreeLatitude;
            var lngPerMeter = latPerMeter / Math.Max(0.01, Math.Cos(span.Center.Latitude * Math.PI / 180));
            var north = span.Center.Latitude + targetY * metersPerUnit * latPerMeter;
            var south = span.Center.Latitude - (height - targetY) * metersPerUnit * latPerMeter;
            var west = span.Center.Longitude - targetX * metersPerUnit * lngPerMeter;
            var east = span.Center.Longitude + (width - targetX) * metersPerUnit * lngPerMeter;

            return new MapRegion(new Position(south, west), new Position(south, east), new Position(north, west), new Position(north, east));
        }
    }
}
