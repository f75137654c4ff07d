/*
 * Shows a quantity between a minus and a plus button, and leaves all counting to commands supplied
 * from outside. Each button binds its Command to MinusCommand or PlusCommand by property name, and
 * its parameter to OrderDetail. The label only reads Quantity, so the shown number changes when
 * the bound value is updated by whatever handles the command.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace LorneTix.Passenger.Controls
{
    /// <summary>
    /// Minus, the quantity, plus. The buttons run MinusCommand and PlusCommand with OrderDetail as
    /// the parameter; the bound Quantity shows the result.
    /// </summary>
    public class QuantityControl : ContentView
    {
        /// <summary>
        /// Flows one way into the label only; the control never writes it, so nothing here keeps it
        /// within any range.
        /// </summary>
        public static readonly BindableProperty QuantityProperty =
            BindableProperty.Create(nameof(Quantity), typeof(int), typeof(QuantityControl), 0);

        public static readonly BindableProperty OrderDetailProperty =
            BindableProperty.Create(nameof(OrderDetail), typeof(object), typeof(QuantityControl), null);

        public static readonly BindableProperty PlusCommandProperty =
            BindableProperty.Create(nameof(PlusCommand), typeof(ICommand), typeof(QuantityControl), null);

        public static readonly BindableProperty MinusCommandProperty =
            BindableProperty.Create(nameof(MinusCommand), typeof(ICommand), typeof(QuantityControl), null);

        public QuantityControl()
        {
            var quantity = new Label
            {
                FontSize = 16,
                WidthRequest = 32,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The binding turns the int into label text; for example, 3 shows as "3".
            quantity.SetBinding(Label.TextProperty, new Binding(nameof(Quantity), source: this));

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 4,
                Children =
                {
                    CreateButton("-", nameof(MinusCommand)),
                    quantity,
                    CreateButton("+", nameof(PlusCommand))
                }
            };
        }

        public int Quantity
        {
            get => (int)GetValue(QuantityProperty);
            set => SetValue(QuantityProperty, value);
        }

        public object OrderDetail
        {
            get => GetValue(OrderDetailProperty);
            set => SetValue(OrderDetailProperty, value);
        }

        public ICommand PlusCommand
        {
            get => (ICommand)GetValue(PlusCommandProperty);
            set => SetValue(PlusCommandProperty, value);
        }

        public ICommand MinusCommand
        {
            get => (ICommand)GetValue(MinusCommandProperty);
            set => SetValue(MinusCommandProperty, value);
        }

        /// <summary>
        /// Shared builder for both round buttons. The command is found by property path, so a
        /// command set or rebound later still reaches the button.
        /// </summary>
        private Button CreateButton(string text, string commandPath)
        {
            var button = new Button
            {
                Text = text,
                FontSize = 18,
                WidthRequest = 36,
                HeightRequest = 36,
                Padding = 0,
                CornerRadius = 18,
                BorderWidth = 1,
                BorderColor = Color.FromHex("#9E9E9E"),
                BackgroundColor = Color.White,
                TextColor = Color.Black
            };
            button.SetBinding(Button.CommandProperty, new Binding(commandPath, source: this));
            // Both commands get the same OrderDetail as their parameter, so a handler can tell
            // which item the tap is for.
            button.SetBinding(Button.CommandParameterProperty, new Binding(nameof(OrderDetail), source: this));
            // Disabling the control disables both buttons through this binding.
            button.SetBinding(IsEnabledProperty, new Binding(nameof(IsEnabled), source: this));
            return button;
        }
    }
}
