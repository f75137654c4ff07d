/*
 * A tappable search box: the view builds a white, shadowed frame around a fixed label and passes
 * taps on that frame to the command bound to TappedCommand.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace LorneTix.Passenger.Controls
{
    /// <summary>
    /// The "Where to?" box on the idle map; a tap anywhere on it runs TappedCommand.
    /// </summary>
    public class WhereToControl : ContentView
    {
        /// <summary>
        /// The default is null, so the box ignores taps until a page binds a command.
        /// </summary>
        public static readonly BindableProperty TappedCommandProperty =
            BindableProperty.Create(nameof(TappedCommand), typeof(ICommand), typeof(WhereToControl), null);

        public WhereToControl()
        {
            var tap = new TapGestureRecognizer();
            // The binding's source is the control itself, so a command set later through
            // TappedCommandProperty reaches the recognizer without rewiring it. The recognizer
            // sits on the frame, so taps in the outer padding do not reach it.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(TappedCommand), source: this));

            Padding = new Thickness(16, 10);
            Content = new Frame
            {
                HasShadow = true,
                CornerRadius = 3,
                Padding = new Thickness(20, 0),
                BackgroundColor = Color.White,
                Content = new Label
                {
                    Text = "Where to?",
                    FontSize = 18,
                    TextColor = Color.FromHex("#212121"),
                    VerticalOptions = LayoutOptions.Center
                },
                GestureRecognizers = { tap }
            };
        }

        public ICommand TappedCommand
        {
            get => (ICommand)GetValue(TappedCommandProperty);
            set => SetValue(TappedCommandProperty, value);
        }
    }
}
