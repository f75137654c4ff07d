using Xamarin.Forms;

namespace LorneTix.Passenger.Controls
{
    /// <summary>
    /// A picker that shows whether its choice is valid by the colour of its underline. It counts as
    /// changed once an item is chosen.
    /// </summary>
    public class ExtendedPicker : Picker
    {
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(ExtendedPicker), true);

        public static readonly BindableProperty HasChangesProperty =
            BindableProperty.Create(nameof(HasChanges), typeof(bool), typeof(ExtendedPicker), false);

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

        public Color IsValidBorderColor => ValidationColors.Border(IsValid, HasChanges);

        public ExtendedPicker()
        {
            SelectedIndexChanged += (sender, args) => HasChanges = true;
        }
    }
}
