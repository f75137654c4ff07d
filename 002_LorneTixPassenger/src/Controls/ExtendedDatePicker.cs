using Xamarin.Forms;

namespace LorneTix.Passenger.Controls
{
    /// <summary>
    /// A date picker that shows a placeholder until a date is picked, and whether the date is
    /// valid by the colour of its underline.
    /// </summary>
    public class ExtendedDatePicker : DatePicker
    {
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(ExtendedDatePicker), true);

        public static readonly BindableProperty HasChangesProperty =
            BindableProperty.Create(nameof(HasChanges), typeof(bool), typeof(ExtendedDatePicker), false);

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

        public string Placeholder { get; set; }

        public Color IsValidBorderColor => ValidationColors.Border(IsValid, HasChanges);

        public ExtendedDatePicker()
        {
            DateSelected += (sender, args) => HasChanges = true;
        }
    }
}
