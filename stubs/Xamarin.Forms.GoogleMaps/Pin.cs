// Stand-in for Xamarin.Forms.GoogleMaps: Pin, Polyline, BitmapDescriptor, BitmapDescriptorFactory.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>
    /// Only some of the library's Pin properties are here; Address, Type, Anchor, IsDraggable and
    /// ZIndex, among others, are absent.
    /// </summary>
    public class Pin : BindableObject
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin));

        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(Pin), true);

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));

        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(BitmapDescriptor), typeof(Pin));

        public static readonly BindableProperty RotationProperty = BindableProperty.Create(nameof(Rotation), typeof(float), typeof(Pin), 0f);

        public static readonly BindableProperty TagProperty = BindableProperty.Create(nameof(Tag), typeof(object), typeof(Pin));

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public Position Position
        {
            get => (Position)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public BitmapDescriptor Icon
        {
            get => (BitmapDescriptor)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public float Rotation
        {
            get => (float)GetValue(RotationProperty);
            set => SetValue(RotationProperty, value);
        }

        public object Tag
        {
            get => GetValue(TagProperty);
            set => SetValue(TagProperty, value);
        }

        /// <summary>
        /// NativeObject stays null in this stub, where the library sets it to the native marker
        /// once the pin is on a map.
        /// </summary>
        public object NativeObject { get; internal set; }
    }

    public class Polyline : BindableObject
    {
        public static readonly BindableProperty IsClickableProperty = BindableProperty.Create(nameof(IsClickable), typeof(bool), typeof(Polyline), false);

        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(Polyline), Color.Blue);

        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(Polyline), 1f);

        public static readonly BindableProperty TagProperty = BindableProperty.Create(nameof(Tag), typeof(object), typeof(Polyline));

        public IList<Position> Positions { get; } = new ObservableCollection<Position>();

        public bool IsClickable
        {
            get => (bool)GetValue(IsClickableProperty);
            set => SetValue(IsClickableProperty, value);
        }

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        public float StrokeWidth
        {
            get => (float)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        public object Tag
        {
            get => GetValue(TagProperty);
            set => SetValue(TagProperty, value);
        }

        public object NativeObject { get; internal set; }
    }

    public sealed class BitmapDescriptor
    {
        internal BitmapDescriptor(View view)
        {
            View = view;
        }

        public View View { get; }
    }

    /// <summary>
    /// Only FromView is here; the library's factory also builds icons from a default marker colour,
    /// a bundle, a stream or a path.
    /// </summary>
    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromView(View view) => new BitmapDescriptor(view);
    }
}
