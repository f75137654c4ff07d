/*
 * Builds an address field from an icon, an inner Entry and a clear button inside a frame, and
 * routes its bindable properties to those views through bindings whose source is the control
 * itself. Text flows both ways between the inner entry and the outer binding. A change to Text,
 * Selected or either border colour reruns Update, which sets the frame's border and whether the
 * clear button shows. The button and entry focus only call commands and never change Text
 * themselves.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace LorneTix.Passenger.Controls
{
    /// <summary>
    /// An address field: an icon, the entry and a clear button in a frame whose border turns to
    /// FrameSelectedBorderColor while Selected. Focusing the entry runs EntryFocusCommand; the clear
    /// button, shown while there is text, runs ClearCommand.
    /// </summary>
    public class LocationEntry : ContentView
    {
        /// <summary>
        /// Two-way by default, so text typed into the inner entry reaches the page's binding
        /// without the page asking for TwoWay.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(LocationEntry), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((LocationEntry)bindable).Update());

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(LocationEntry), null);

        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(LocationEntry), null);

        /// <summary>
        /// Selected only picks the border colour; nothing in this control sets it, not even
        /// focusing the entry.
        /// </summary>
        public static readonly BindableProperty SelectedProperty =
            BindableProperty.Create(nameof(Selected), typeof(bool), typeof(LocationEntry), false,
                propertyChanged: (bindable, oldValue, newValue) => ((LocationEntry)bindable).Update());

        public static readonly BindableProperty FrameBorderColorProperty =
            BindableProperty.Create(nameof(FrameBorderColor), typeof(Color), typeof(LocationEntry), Color.Gray,
                propertyChanged: (bindable, oldValue, newValue) => ((LocationEntry)bindable).Update());

        public static readonly BindableProperty FrameSelectedBorderColorProperty =
            BindableProperty.Create(nameof(FrameSelectedBorderColor), typeof(Color), typeof(LocationEntry), Color.Black,
                propertyChanged: (bindable, oldValue, newValue) => ((LocationEntry)bindable).Update());

        public static readonly BindableProperty ClearCommandProperty =
            BindableProperty.Create(nameof(ClearCommand), typeof(ICommand), typeof(LocationEntry), null);

        public static readonly BindableProperty EntryFocusCommandProperty =
            BindableProperty.Create(nameof(EntryFocusCommand), typeof(ICommand), typeof(LocationEntry), null);

        private readonly Frame _frame;
        private readonly Entry _entry;
        private readonly Button _clearButton;

        public LocationEntry()
        {
            var icon = new Image
            {
                WidthRequest = 20,
                HeightRequest = 20,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center
            };
            // These bindings take this control as their source, so the inner views follow its
            // properties whatever BindingContext they inherit.
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(ImageSource), source: this));

            _entry = new Entry
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            // Through this two-way link, typing sets Text, which fires TextProperty's callback and
            // so shows or hides the clear button as the entry fills or empties.
            _entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            _entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            _entry.SetBinding(IsEnabledProperty, new Binding(nameof(IsEnabled), source: this));
            // Runs on each focus, with a null parameter.
            _entry.Focused += (sender, args) => Execute(EntryFocusCommand);

            _clearButton = new Button
            {
                Text = "\u2715",
                TextColor = Color.Gray,
                BackgroundColor = Color.Transparent,
                WidthRequest = 36,
                Padding = 0,
                VerticalOptions = LayoutOptions.Center
            };
            // The button does not empty the entry; only what ClearCommand does can change Text,
            // after which Update hides the button.
            _clearButton.Clicked += (sender, args) => Execute(ClearCommand);

            _frame = new Frame
            {
                HasShadow = false,
                CornerRadius = 3,
                Padding = new Thickness(10, 0, 4, 0),
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 8,
                    Children = { icon, _entry, _clearButton }
                }
            };
            Content = _frame;
            // Property callbacks do not run for default values, so this first call gives the frame
            // its Gray border and hides the clear button while Text is null.
            Update();
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public bool Selected
        {
            get => (bool)GetValue(SelectedProperty);
            set => SetValue(SelectedProperty, value);
        }

        public Color FrameBorderColor
        {
            get => (Color)GetValue(FrameBorderColorProperty);
            set => SetValue(FrameBorderColorProperty, value);
        }

        public Color FrameSelectedBorderColor
        {
            get => (Color)GetValue(FrameSelectedBorderColorProperty);
            set => SetValue(FrameSelectedBorderColorProperty, value);
        }

        public ICommand ClearCommand
        {
            get => (ICommand)GetValue(ClearCommandProperty);
            set => SetValue(ClearCommandProperty, value);
        }

        public ICommand EntryFocusCommand
        {
            get => (ICommand)GetValue(EntryFocusCommandProperty);
            set => SetValue(EntryFocusCommandProperty, value);
        }

        /// <summary>
        /// Gives keyboard focus to the inner entry; if focus is taken, Focused is raised and
        /// EntryFocusCommand runs.
        /// </summary>
        public void FocusEntry()
        {
            _entry.Focus();
        }

        /// <summary>
        /// Shared by the focus and clear handlers: a missing command, or one whose CanExecute(null)
        /// is false, is skipped silently.
        /// </summary>
        private static void Execute(ICommand command)
        {
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }

        private void Update()
        {
            // For example, with the default colours Selected true gives a Black border and false
            // gives Gray; an empty string hides the clear button just as null does.
            _frame.BorderColor = Selected ? FrameSelectedBorderColor : FrameBorderColor;
            _clearButton.IsVisible = !string.IsNullOrEmpty(Text);
        }
    }
}
