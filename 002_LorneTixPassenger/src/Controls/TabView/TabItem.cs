/*
 * Holds one tab's page together with the styling of its header entry as bindable properties. Every
 * header property registers the same change callback, OnHeaderChanged. That callback raises
 * HeaderChanged, which TabViewControl subscribes to in Reload and answers by rebuilding its whole
 * header strip. TabViewControl also writes its own Header* values onto these properties, so a
 * tab's values may come from the control rather than from the tab's own markup.
 */
using Xamarin.Forms;

namespace LorneTix.Passenger.Controls.TabView
{
    /// <summary>
    /// One tab of a TabViewControl: its Content is the tab's page and the Header* values describe
    /// its entry in the header strip. A Header view, where given, replaces the text and icon.
    /// </summary>
    public class TabItem : ContentView
    {
        /// <summary>
        /// Each header property registers OnHeaderChanged, so any change, including one made by a
        /// binding, rebuilds the owning control's header strip once for that value.
        /// </summary>
        public static readonly BindableProperty HeaderTextProperty =
            BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(TabItem), null, propertyChanged: OnHeaderChanged);

        public static readonly BindableProperty HeaderIconProperty =
            BindableProperty.Create(nameof(HeaderIcon), typeof(ImageSource), typeof(TabItem), null, propertyChanged: OnHeaderChanged);

        public static readonly BindableProperty HeaderInactiveIconProperty =
            BindableProperty.Create(nameof(HeaderInactiveIcon), typeof(ImageSource), typeof(TabItem), null, propertyChanged: OnHeaderChanged);

        /// <summary>
        /// Used as both WidthRequest and HeightRequest of the header image, so the icon is laid out
        /// square; the default is 24.
        /// </summary>
        public static readonly BindableProperty HeaderIconSizeProperty =
            BindableProperty.Create(nameof(HeaderIconSize), typeof(double), typeof(TabItem), 24d, propertyChanged: OnHeaderChanged);

        public static readonly BindableProperty HeaderTextColorProperty =
            BindableProperty.Create(nameof(HeaderTextColor), typeof(Color), typeof(TabItem), Color.Black, propertyChanged: OnHeaderChanged);

        /// <summary>
        /// The default of 14 matches TabViewControl's default for the same value, so a tab looks
        /// the same whether or not the control passes its size on.
        /// </summary>
        public static readonly BindableProperty HeaderTabTextFontSizeProperty =
            BindableProperty.Create(nameof(HeaderTabTextFontSize), typeof(double), typeof(TabItem), 14d, propertyChanged: OnHeaderChanged);

        public static readonly BindableProperty HeaderTabTextFontFamilyProperty =
            BindableProperty.Create(nameof(HeaderTabTextFontFamily), typeof(string), typeof(TabItem), null, propertyChanged: OnHeaderChanged);

        /// <summary>
        /// FontAttributes such as Bold or Italic are applied to the header label as given, in both
        /// the selected and the unselected state.
        /// </summary>
        public static readonly BindableProperty HeaderTabTextFontAttributesProperty =
            BindableProperty.Create(nameof(HeaderTabTextFontAttributes), typeof(FontAttributes), typeof(TabItem), FontAttributes.None, propertyChanged: OnHeaderChanged);

        public static readonly BindableProperty HeaderSelectionUnderlineColorProperty =
            BindableProperty.Create(nameof(HeaderSelectionUnderlineColor), typeof(Color), typeof(TabItem), Color.Black, propertyChanged: OnHeaderChanged);

        /// <summary>
        /// The thickness becomes the underline's HeightRequest. The underline is drawn under every
        /// tab, hidden by opacity on unselected ones, so each tab reserves the same height.
        /// </summary>
        public static readonly BindableProperty HeaderSelectionUnderlineThicknessProperty =
            BindableProperty.Create(nameof(HeaderSelectionUnderlineThickness), typeof(double), typeof(TabItem), 2d, propertyChanged: OnHeaderChanged);

        /// <summary>
        /// Width of the underline under the selected header; -1 spans the whole header.
        /// </summary>
        public static readonly BindableProperty HeaderSelectionUnderlineWidthProperty =
            BindableProperty.Create(nameof(HeaderSelectionUnderlineWidth), typeof(double), typeof(TabItem), -1d, propertyChanged: OnHeaderChanged);

        /// <summary>
        /// Changing Header raises HeaderChanged in the same way as the text and icon values do.
        /// </summary>
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(View), typeof(TabItem), null, propertyChanged: OnHeaderChanged);

        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }

        /// <summary>
        /// Shown while the tab is selected; HeaderInactiveIcon, where set, while it is not.
        /// </summary>
        public ImageSource HeaderIcon
        {
            get => (ImageSource)GetValue(HeaderIconProperty);
            set => SetValue(HeaderIconProperty, value);
        }

        /// <summary>
        /// Null means HeaderIcon is shown in both states; when both icons are null, the header
        /// shows text only.
        /// </summary>
        public ImageSource HeaderInactiveIcon
        {
            get => (ImageSource)GetValue(HeaderInactiveIconProperty);
            set => SetValue(HeaderInactiveIconProperty, value);
        }

        public double HeaderIconSize
        {
            get => (double)GetValue(HeaderIconSizeProperty);
            set => SetValue(HeaderIconSizeProperty, value);
        }

        public Color HeaderTextColor
        {
            get => (Color)GetValue(HeaderTextColorProperty);
            set => SetValue(HeaderTextColorProperty, value);
        }

        public double HeaderTabTextFontSize
        {
            get => (double)GetValue(HeaderTabTextFontSizeProperty);
            set => SetValue(HeaderTabTextFontSizeProperty, value);
        }

        public string HeaderTabTextFontFamily
        {
            get => (string)GetValue(HeaderTabTextFontFamilyProperty);
            set => SetValue(HeaderTabTextFontFamilyProperty, value);
        }

        public FontAttributes HeaderTabTextFontAttributes
        {
            get => (FontAttributes)GetValue(HeaderTabTextFontAttributesProperty);
            set => SetValue(HeaderTabTextFontAttributesProperty, value);
        }

        public Color HeaderSelectionUnderlineColor
        {
            get => (Color)GetValue(HeaderSelectionUnderlineColorProperty);
            set => SetValue(HeaderSelectionUnderlineColorProperty, value);
        }

        public double HeaderSelectionUnderlineThickness
        {
            get => (double)GetValue(HeaderSelectionUnderlineThicknessProperty);
            set => SetValue(HeaderSelectionUnderlineThicknessProperty, value);
        }

        /// <summary>
        /// Any negative value, not only -1, makes the underline fill its header; zero or a positive
        /// value centres a bar of exactly that width.
        /// </summary>
        public double HeaderSelectionUnderlineWidth
        {
            get => (double)GetValue(HeaderSelectionUnderlineWidthProperty);
            set => SetValue(HeaderSelectionUnderlineWidthProperty, value);
        }

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        /// <summary>
        /// Raised when a value shown in the header strip changes, so the owning control redraws it.
        /// </summary>
        internal event System.EventHandler HeaderChanged;

        /// <summary>
        /// Static because bindable property callbacks receive the instance as bindable; every
        /// property that uses it is declared on TabItem, so the cast holds.
        /// </summary>
        private static void OnHeaderChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var item = (TabItem)bindable;
            // The null check lets a tab change while no control listens; the event is internal, so
            // only code in this assembly, such as TabViewControl.Reload, subscribes.
            item.HeaderChanged?.Invoke(item, System.EventArgs.Empty);
        }
    }
}
