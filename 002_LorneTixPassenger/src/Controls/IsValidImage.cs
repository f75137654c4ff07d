/*
 * Shows a tick, a cross or nothing for a validated value, chosen from IsValid and HasChanges. A
 * change to either property reruns Update, which sets both the image source and its visibility.
 */
using Xamarin.Forms;

namespace LorneTix.Passenger.Controls
{
    /// <summary>
    /// A tick while IsValid; a cross once an invalid value has changes; nothing before that.
    /// </summary>
    public class IsValidImage : Image
    {
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(IsValidImage), false,
                propertyChanged: (bindable, oldValue, newValue) => ((IsValidImage)bindable).Update());

        public static readonly BindableProperty HasChangesProperty =
            BindableProperty.Create(nameof(HasChanges), typeof(bool), typeof(IsValidImage), false,
                propertyChanged: (bindable, oldValue, newValue) => ((IsValidImage)bindable).Update());

        public IsValidImage()
        {
            WidthRequest = 24;
            HeightRequest = 24;
            Aspect = Aspect.AspectFit;
            // Both properties default to false, and their change callbacks do not run for default
            // values. This call therefore starts the image hidden with no source.
            Update();
        }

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

        private void Update()
        {
            // IsValid wins over HasChanges: a valid value shows the tick even before any change,
            // while an invalid one shows the cross only after a change.
            IsVisible = IsValid || HasChanges;
            if (IsValid)
                Source = "done.png";
            else if (HasChanges)
                Source = "close.png";
            else
                Source = null;
        }
    }
}
