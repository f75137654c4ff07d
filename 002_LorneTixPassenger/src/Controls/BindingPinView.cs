using LorneTix.Passenger.Services;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace LorneTix.Passenger.Controls
{
    /// <summary>
    /// A view drawn into a map pin's icon; Invalidate asks for it to be measured and drawn again
    /// after its bound values change.
    /// </summary>
    public class BindingPinView : ContentView
    {
        private const string TripPickupPinLabel = "TRIP_PICKUP_PIN";
        private const string TripDropoffPinLabel = "TRIP_DROPOFF_PIN";

        private const double TitleFontSize = 12d;
        private const double TimeFontSize = 14d;
        private static readonly Color TimeBackground = Color.FromHex("#00248E");

        public void Invalidate()
        {
            InvalidateMeasure();
        }

        /// <summary>
        /// The pickup pin while the driver drives there, showing the route time as given.
        /// </summary>
        public static Pin CreateDriverPickupPin(IAssetHelper assetHelper, Position position, string duration)
        {
            return new Pin
            {
                Label = TripPickupPinLabel,
                Position = position,
                Icon = BitmapDescriptorFactory.FromView(CreateTimePinView(assetHelper, "pickup.png", duration))
            };
        }

        /// <summary>
        /// The dropoff pin during the trip, showing the estimated time of arrival.
        /// </summary>
        public static Pin CreateTripDropoffPin(IAssetHelper assetHelper, Position position, string eta)
        {
            return new Pin
            {
                Label = TripDropoffPinLabel,
                Position = position,
                Icon = BitmapDescriptorFactory.FromView(CreateTimePinView(assetHelper, "dropoff.png", eta))
            };
        }

        public static BitmapDescriptor GetBindingView(string icon, string text)
        {
            return BitmapDescriptorFactory.FromView(CreateTimePinView(null, icon, text));
        }

        public static BitmapDescriptor GetTripDropoffBindingView(string eta)
        {
            return BitmapDescriptorFactory.FromView(CreateTimePinView(null, "dropoff.png", eta));
        }

        public static BitmapDescriptor GetDropoffDescriptor(string icon, string address, string time)
        {
            return BitmapDescriptorFactory.FromView(CreatePlaceWithTimePinView(null, icon, address, time));
        }

        /// <summary>
        /// A place pin: the time in a blue box beside the place's title, over the icon whose point
        /// marks the place.
        /// </summary>
        public static BindingPinView CreatePlaceWithTimePinView(IAssetHelper assetHelper, string icon, string title, string time)
        {
            var titleLabel = new Label
            {
                Text = title,
                FontSize = TitleFontSize,
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(8, 0)
            };
            var width = MeasureText(assetHelper, "Roboto-Regular.ttf", title, TitleFontSize);
            if (width > 0)
                titleLabel.WidthRequest = width + titleLabel.Padding.HorizontalThickness;

            var bubble = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                BackgroundColor = Color.White,
                HeightRequest = 36,
                Children = { CreateTimeLabel(assetHelper, time), titleLabel }
            };
            return CreatePin(bubble, icon);
        }

        private static BindingPinView CreateTimePinView(IAssetHelper assetHelper, string icon, string time)
        {
            return CreatePin(CreateTimeLabel(assetHelper, time), icon);
        }

        private static Label CreateTimeLabel(IAssetHelper assetHelper, string time)
        {
            var label = new Label
            {
                Text = time,
                FontSize = TimeFontSize,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                BackgroundColor = TimeBackground,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HeightRequest = 36,
                MinimumWidthRequest = 36,
                Padding = new Thickness(6, 0)
            };
            var width = MeasureText(assetHelper, "Roboto-Bold.ttf", time, TimeFontSize);
            if (width > 0)
                label.WidthRequest = System.Math.Max(36, width + label.Padding.HorizontalThickness);
            return label;
        }

        private static BindingPinView CreatePin(View bubble, string icon)
        {
            bubble.HorizontalOptions = LayoutOptions.Center;
            return new BindingPinView
            {
                Content = new StackLayout
                {
                    Spacing = 2,
                    Children =
                    {
                        bubble,
                        new Image { Source = icon, HeightRequest = 32, Aspect = Aspect.AspectFit, HorizontalOptions = LayoutOptions.Center }
                    }
                }
            };
        }

        /// <summary>
        /// Width of text in the app font read through the asset helper, so the bitmap made from the
        /// pin is as wide as its text; 0 without a helper or without the font among the app's assets,
        /// leaving the label to measure itself.
        /// </summary>
        private static double MeasureText(IAssetHelper assetHelper, string fontAsset, string text, double fontSize)
        {
            if (assetHelper == null || string.IsNullOrEmpty(text))
                return 0;

            SKTypeface font;
            try
            {
                font = assetHelper.GetSkiaTypefaceFromAssetFont(fontAsset);
            }
            catch (System.Exception)
            {
                return 0;
            }

            using (var typeface = font)
            using (var paint = new SKPaint { Typeface = typeface, TextSize = (float)fontSize })
            {
                return paint.MeasureText(text);
            }
        }
    }
}
