/*
 * Shows a title and a value side by side in one row, with the font and colour of each side set
 * separately. The constructor builds two labels and binds each of their text, font family, font
 * size and colour properties to the matching bindable property of this control. Setting Title,
 * Value or a style value, from XAML or from code, therefore updates the labels with no further
 * call. The CLR properties only read and write those bindable properties.
 */
using Xamarin.Forms;

namespace LorneTix.Passenger.Controls
{
    /// <summary>
    /// One line of a receipt: Title on the left, Value on the right, each with its own font and
    /// colour.
    /// </summary>
    public class ReceiptLine : ContentView
    {
        /// <summary>
        /// Title and Value default to null, which leaves the matching label empty.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(ReceiptLine), null);

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(string), typeof(ReceiptLine), null);

        public static readonly BindableProperty TitleFontFamilyProperty =
            BindableProperty.Create(nameof(TitleFontFamily), typeof(string), typeof(ReceiptLine), null);

        /// <summary>
        /// Both font sizes default to 14 and both colours to black, so a line with only Title and
        /// Value set has the same look on both sides.
        /// </summary>
        public static readonly BindableProperty TitleFontSizeProperty =
            BindableProperty.Create(nameof(TitleFontSize), typeof(double), typeof(ReceiptLine), 14d);

        public static readonly BindableProperty TitleTextColorProperty =
            BindableProperty.Create(nameof(TitleTextColor), typeof(Color), typeof(ReceiptLine), Color.Black);

        public static readonly BindableProperty ValueFontFamilyProperty =
            BindableProperty.Create(nameof(ValueFontFamily), typeof(string), typeof(ReceiptLine), null);

        public static readonly BindableProperty ValueFontSizeProperty =
            BindableProperty.Create(nameof(ValueFontSize), typeof(double), typeof(ReceiptLine), 14d);

        public static readonly BindableProperty ValueTextColorProperty =
            BindableProperty.Create(nameof(ValueTextColor), typeof(Color), typeof(ReceiptLine), Color.Black);

        public ReceiptLine()
        {
            // The title label has no horizontal options, so in the horizontal stack it takes only
            // the width its text needs.
            var title = new Label { VerticalTextAlignment = TextAlignment.Center };
            // The source is this control rather than the BindingContext, so these bindings keep
            // working whatever context the page sets on the line.
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            title.SetBinding(Label.FontFamilyProperty, new Binding(nameof(TitleFontFamily), source: this));
            title.SetBinding(Label.FontSizeProperty, new Binding(nameof(TitleFontSize), source: this));
            title.SetBinding(Label.TextColorProperty, new Binding(nameof(TitleTextColor), source: this));

            // The value label fills the width left after the title and the 12 units of spacing. It
            // sits against the right edge and cuts a long value off at its end, so the row keeps a
            // single line.
            var value = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            value.SetBinding(Label.TextProperty, new Binding(nameof(Value), source: this));
            value.SetBinding(Label.FontFamilyProperty, new Binding(nameof(ValueFontFamily), source: this));
            value.SetBinding(Label.FontSizeProperty, new Binding(nameof(ValueFontSize), source: this));
            value.SetBinding(Label.TextColorProperty, new Binding(nameof(ValueTextColor), source: this));

            // A horizontal stack with 12 units of spacing keeps a gap between the title and the
            // value even when the value is truncated.
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 12,
                Children = { title, value }
            };
        }

        /// <summary>
        /// Each property below only wraps GetValue and SetValue on its bindable property; what the
        /// labels show is decided by the bindings in the constructor.
        /// </summary>
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public string TitleFontFamily
        {
            get => (string)GetValue(TitleFontFamilyProperty);
            set => SetValue(TitleFontFamilyProperty, value);
        }

        public double TitleFontSize
        {
            get => (double)GetValue(TitleFontSizeProperty);
            set => SetValue(TitleFontSizeProperty, value);
        }

        public Color TitleTextColor
        {
            get => (Color)GetValue(TitleTextColorProperty);
            set => SetValue(TitleTextColorProperty, value);
        }

        public string ValueFontFamily
        {
            get => (string)GetValue(ValueFontFamilyProperty);
            set => SetValue(ValueFontFamilyProperty, value);
        }

        public double ValueFontSize
        {
            get => (double)GetValue(ValueFontSizeProperty);
            set => SetValue(ValueFontSizeProperty, value);
        }

        public Color ValueTextColor
        {
            get => (Color)GetValue(ValueTextColorProperty);
            set => SetValue(ValueTextColorProperty, value);
        }
    }
}
