using Xamarin.Forms;

namespace LorneTix.Passenger.Controls
{
    /// <summary>
    /// An entry that shows whether its value is valid by the colour of its border or underline.
    /// It counts as changed once the user has typed into it.
    /// </summary>
    public class ExtendedEntry : Entry
    {
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(ExtendedEntry), true);

        public static readonly BindableProperty HasChangesProperty =
            BindableProperty.Create(nameof(HasChanges), typeof(bool), typeof(ExtendedEntry), false);

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        public bool HasChanges
        {
            get => (bool)GetValue(HasChangesProperty);
            set => SetValue(HasChangesProperty, value);
        }

        public bool HasFullBorder { get; set; }

        /// <summary>
        /// With a numeric keyboard, allows digits only.
        /// </summary>
        public bool NumbersOnlyKeyboard { get; set; }

        public Color IsValidBorderColor => ValidationColors.Border(IsValid, HasChanges);

        public ExtendedEntry()
        {
            TextChanged += (sender, args) => HasChanges = true;
        }
    }

    /// <summary>
    /// Border colours of the validated inputs: grey before any change, then green or red.
    /// </summary>
    internal static class ValidationColors
    {
        public static Color Border(bool isValid, bool hasChanges)
        {
            return !hasChanges ? Color.LightGray : isValid ? Color.FromHex("#4CAF50") : Color.FromHex("#EB2D63");
        }
    }
}
