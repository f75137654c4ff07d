/*
 * Lays out a top bar in a single Grid cell where three parts overlap: the navigation button, the
 * centred title or logo, and a right-hand stack of sub image and Cancel button. Each part is
 * placed by its horizontal options. Most bindable properties reach their views through bindings
 * whose source is the bar itself. Image, SubImage and IsSubImageVisible instead rerun
 * UpdateVisibility, which decides whether the title or the logo shows and whether the sub image
 * shows; the constructor runs it once for the defaults.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace LorneTix.Passenger.Controls
{
    /// <summary>
    /// The bar at the top of a screen: the navigation button on the left, the title (or the Image
    /// logo in its place) in the middle, and the sub image and a Cancel button on the right.
    /// </summary>
    public class NavBar : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(NavBar), null);

        public static readonly BindableProperty TitleFontFamilyProperty =
            BindableProperty.Create(nameof(TitleFontFamily), typeof(string), typeof(NavBar), null);

        /// <summary>
        /// The default size 18 and the White colour of the next property apply until bound; the
        /// title label binds to both directly.
        /// </summary>
        public static readonly BindableProperty TitleFontSizeProperty =
            BindableProperty.Create(nameof(TitleFontSize), typeof(double), typeof(NavBar), 18d);

        public static readonly BindableProperty TitleTextColorProperty =
            BindableProperty.Create(nameof(TitleTextColor), typeof(Color), typeof(NavBar), Color.White);

        public static readonly BindableProperty ButtonImageProperty =
            BindableProperty.Create(nameof(ButtonImage), typeof(ImageSource), typeof(NavBar), null);

        /// <summary>
        /// Any change here switches between logo and title: a non-null Image hides the title, and
        /// null shows it again.
        /// </summary>
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(NavBar), null,
                propertyChanged: (bindable, oldValue, newValue) => ((NavBar)bindable).UpdateVisibility());

        public static readonly BindableProperty SubImageProperty =
            BindableProperty.Create(nameof(SubImage), typeof(ImageSource), typeof(NavBar), null,
                propertyChanged: (bindable, oldValue, newValue) => ((NavBar)bindable).UpdateVisibility());

        /// <summary>
        /// Defaults to true, so a SubImage appears as soon as it is set unless this is turned off.
        /// </summary>
        public static readonly BindableProperty IsSubImageVisibleProperty =
            BindableProperty.Create(nameof(IsSubImageVisible), typeof(bool), typeof(NavBar), true,
                propertyChanged: (bindable, oldValue, newValue) => ((NavBar)bindable).UpdateVisibility());

        /// <summary>
        /// Cancel and navigation visibility are bound straight to their buttons rather than going
        /// through UpdateVisibility; Cancel starts hidden and navigation starts shown.
        /// </summary>
        public static readonly BindableProperty IsCancelVisibleProperty =
            BindableProperty.Create(nameof(IsCancelVisible), typeof(bool), typeof(NavBar), false);

        public static readonly BindableProperty IsNavigationVisibleProperty =
            BindableProperty.Create(nameof(IsNavigationVisible), typeof(bool), typeof(NavBar), true);

        public static readonly BindableProperty NavigationCommandProperty =
            BindableProperty.Create(nameof(NavigationCommand), typeof(ICommand), typeof(NavBar), null);

        public static readonly BindableProperty CancelCommandProperty =
            BindableProperty.Create(nameof(CancelCommand), typeof(ICommand), typeof(NavBar), null);

        private readonly Label _title;
        private readonly Image _image;
        private readonly Image _subImage;

        public NavBar()
        {
            // The 56-wide button matches the title's side margins; with 16 of padding on each
            // side, its icon gets 24 of that width.
            var navigationButton = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(16, 14),
                WidthRequest = 56,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start
            };
            navigationButton.SetBinding(ImageButton.SourceProperty, new Binding(nameof(ButtonImage), source: this));
            // The button runs NavigationCommand itself through its Command property, with no
            // parameter.
            navigationButton.SetBinding(ImageButton.CommandProperty, new Binding(nameof(NavigationCommand), source: this));
            navigationButton.SetBinding(IsVisibleProperty, new Binding(nameof(IsNavigationVisible), source: this));

            // Centred across the full width, with 56 kept clear on each side. For example, on a
            // 360-wide bar the title gets at most 248, and longer text is cut with an ellipsis.
            _title = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = new Thickness(56, 0)
            };
            _title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            _title.SetBinding(Label.FontFamilyProperty, new Binding(nameof(TitleFontFamily), source: this));
            _title.SetBinding(Label.FontSizeProperty, new Binding(nameof(TitleFontSize), source: this));
            _title.SetBinding(Label.TextColorProperty, new Binding(nameof(TitleTextColor), source: this));

            // The logo shares the title's centre spot; UpdateVisibility keeps exactly one of them
            // visible.
            _image = new Image
            {
                HeightRequest = 32,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            _image.SetBinding(Xamarin.Forms.Image.SourceProperty, new Binding(nameof(Image), source: this));

            // This right-hand icon shows only when SubImage is set and IsSubImageVisible is true.
            _subImage = new Image
            {
                HeightRequest = 24,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center
            };
            _subImage.SetBinding(Xamarin.Forms.Image.SourceProperty, new Binding(nameof(SubImage), source: this));

            var cancelButton = new Button
            {
                Text = "Cancel",
                TextColor = Color.White,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center
            };
            // Like the navigation button, Cancel runs its command through its Command binding,
            // with no parameter.
            cancelButton.SetBinding(Button.CommandProperty, new Binding(nameof(CancelCommand), source: this));
            cancelButton.SetBinding(IsVisibleProperty, new Binding(nameof(IsCancelVisible), source: this));

            // A right padding of 12 keeps the sub image and Cancel off the edge, and End keeps the
            // stack only as wide as its children.
            var right = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                Padding = new Thickness(0, 0, 12, 0),
                Children = { _subImage, cancelButton }
            };

            // No rows or columns are defined, so all four children share one cell, and later
            // children draw over earlier ones. The navigation button and the right stack lie above
            // the title, whose margins keep its text out from under them.
            Content = new Grid
            {
                HeightRequest = 56,
                Children = { _title, _image, navigationButton, right }
            };
            // Property callbacks do not fire for default values, so this call hides the logo,
            // shows the title and hides the sub image until values arrive.
            UpdateVisibility();
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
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

        public ImageSource ButtonImage
        {
            get => (ImageSource)GetValue(ButtonImageProperty);
            set => SetValue(ButtonImageProperty, value);
        }

        /// <summary>
        /// A logo shown in the title's place.
        /// </summary>
        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public ImageSource SubImage
        {
            get => (ImageSource)GetValue(SubImageProperty);
            set => SetValue(SubImageProperty, value);
        }

        public bool IsSubImageVisible
        {
            get => (bool)GetValue(IsSubImageVisibleProperty);
            set => SetValue(IsSubImageVisibleProperty, value);
        }

        public bool IsCancelVisible
        {
            get => (bool)GetValue(IsCancelVisibleProperty);
            set => SetValue(IsCancelVisibleProperty, value);
        }

        public bool IsNavigationVisible
        {
            get => (bool)GetValue(IsNavigationVisibleProperty);
            set => SetValue(IsNavigationVisibleProperty, value);
        }

        public ICommand NavigationCommand
        {
            get => (ICommand)GetValue(NavigationCommandProperty);
            set => SetValue(NavigationCommandProperty, value);
        }

        public ICommand CancelCommand
        {
            get => (ICommand)GetValue(CancelCommandProperty);
            set => SetValue(CancelCommandProperty, value);
        }

        /// <summary>
        /// Called from the constructor and from three property callbacks. Example: with Image set,
        /// SubImage set and IsSubImageVisible false, the logo shows, the title hides and the sub
        /// image hides.
        /// </summary>
        private void UpdateVisibility()
        {
            _image.IsVisible = Image != null;
            _title.IsVisible = Image == null;
            _subImage.IsVisible = IsSubImageVisible && SubImage != null;
        }
    }
}
