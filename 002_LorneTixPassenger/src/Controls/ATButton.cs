/*
 * Builds, in code, a tappable icon with a caption: a white circular frame holding the image, above
 * a small centred label. Each inner view is bound to the control's own bindable properties, so
 * setting Text, Image, BorderColor, Command or CommandParameter updates the matching part.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace LorneTix.Passenger.Controls
{
    /// <summary>
    /// A round image button with its caption underneath. A tap on either runs Command with
    /// CommandParameter when the command allows it.
    /// </summary>
    public class ATButton : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ATButton), null);

        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(ATButton), null);

        /// <summary>
        /// Grey by default; it is bound to the circle's border in the constructor.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ATButton), Color.FromHex("#9E9E9E"));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ATButton), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ATButton), null);

        public ATButton()
        {
            var image = new Image { Aspect = Aspect.AspectFit };
            // The bindings use the control itself as their source, so they follow its properties
            // whatever BindingContext the page gives it.
            image.SetBinding(Xamarin.Forms.Image.SourceProperty, new Binding(nameof(Image), source: this));

            // A 48 by 48 frame with a corner radius of 24, half its side, draws as a circle.
            // Padding of 12 on each side leaves 24 by 24 for the image.
            var circle = new Frame
            {
                HasShadow = false,
                CornerRadius = 24,
                WidthRequest = 48,
                HeightRequest = 48,
                Padding = 12,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                Content = image
            };
            circle.SetBinding(Frame.BorderColorProperty, new Binding(nameof(BorderColor), source: this));

            var caption = new Label
            {
                FontSize = 11,
                TextColor = Color.FromHex("#212121"),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            caption.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));

            // A single recognizer on the stack layout covers both the circle and the caption.
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));

            // At 72 wide and with the circle centred, 12 is left on each side of the 48 circle for
            // a caption wider than the icon.
            WidthRequest = 72;
            VerticalOptions = LayoutOptions.Center;
            Content = new StackLayout
            {
                Spacing = 4,
                Children = { circle, caption },
                GestureRecognizers = { tap }
            };
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }
    }
}
