/*
 * A six-box code entry: each box keeps one character, typing moves focus forward and clearing
 * moves it back, and after every change the boxes' texts are joined into the bindable Text.
 * Setting IsValid passes the flag to every box and recolors all frames. HasChanges becomes true
 * once any box receives non-empty text.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Collections.Generic;
using System.Linq;

namespace LorneTix.Passenger.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DigitView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(DigitView));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly BindableProperty IsValidProperty =
         BindableProperty.Create("IsValid", typeof(bool), typeof(DigitView), false, propertyChanged: HandleIsValidChangingDelegate);

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        private static void HandleIsValidChangingDelegate(BindableObject bindable, object oldValue, object newValue)
        {
            DigitView digitView = (DigitView)bindable;
            bool newIsValid = (bool)newValue;
            digitView._digits.ForEach(x => x.IsValid = newIsValid);
            // Frames are recolored only after every box has the new flag, and all six use the
            // first box's IsValidBorderColor.
            digitView._frames.ForEach(x => x.BorderColor = digitView._digits[0].IsValidBorderColor);
        }
        public static BindableProperty HasChangesProperty =
         BindableProperty.Create("HasChanges", typeof(bool), typeof(DigitView), false);
        public bool HasChanges
        {
            get => (bool)GetValue(HasChangesProperty); set => SetValue(HasChangesProperty, value);
        }

        public static readonly BindableProperty BorderErrorColorProperty =
            BindableProperty.Create("BorderErrorColor", typeof(Color), typeof(DigitView), Color.FromHex("#EB2D63"), BindingMode.TwoWay, propertyChanged: HandleColorChangingDelegate);

        private static void HandleColorChangingDelegate(BindableObject bindable, object oldValue, object newValue)
        {
            var digitView = (DigitView)bindable;
            var newColor = (Color)newValue;
        }
        public Color BorderErrorColor
        {
            get => (Color)GetValue(BorderErrorColorProperty); set => SetValue(BorderErrorColorProperty, value);
        }

        readonly List<ExtendedEntry> _digits;
        readonly List<Frame> _frames;
        public DigitView()
        {
            InitializeComponent();
            // List order sets both the focus order and the order of characters in Text, indexes 0
            // to 5.
            this._digits = new List<ExtendedEntry> { Digit1, Digit2, Digit3, Digit4, Digit5, Digit6 };
            this._frames = new List<Frame> { Frame1, Frame2, Frame3, Frame4, Frame5, Frame6 };
            this._digits.ForEach(x => x.HasFullBorder = true);
            this._digits[0].Focus();

            // In the designer, HasChanges starts true.
            if (DesignMode.IsDesignModeEnabled)
                HasChanges = true;
        }

        public void Focus()
        {
            this._digits[0].Focus();
        }

        private void OnTextChanged(object sender, TextChangedEventArgs args)
        {
            var digitEntry = sender as ExtendedEntry;
            if (digitEntry == null)
                return;

            // Clearing a box never resets HasChanges to false.
            if (!string.IsNullOrEmpty(args.NewTextValue))
                HasChanges = true;

            var currentIndex = this._digits.IndexOf(digitEntry);

            var digitText = digitEntry.Text ?? string.Empty;
            if (digitText.Length >= 1)
            {
                // Only the last character is kept: typing 7 into a box holding 3 gives "37",
                // trimmed to "7". Setting Text raises TextChanged again, and this method runs once
                // more with the single character.
                if (digitText.Length > 1)
                    digitEntry.Text = digitText.Substring(digitText.Length - 1, 1);

                // The sixth box keeps focus after it is filled.
                if (currentIndex < this._digits.Count - 1)
                    this._digits[currentIndex + 1].Focus();
            }
            else
            {
                // Null text is stored as empty before focus moves back one box.
                this._digits[currentIndex].Text = string.Empty;
                if (currentIndex > 0)
                    this._digits[currentIndex - 1].Focus();
            }
            // Boxes are joined in list order, with null text adding nothing: "1", "2" and four
            // empty boxes give "12".
            SetValue(TextProperty, _digits.Aggregate(string.Empty, (arg1, arg2) => arg1 + arg2.Text));
        }
    }
}
