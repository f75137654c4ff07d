/*
 * Shows a plate number string inside a XAML content view; setting PlateNumber, directly or through
 * a binding, runs the property-changed callback, which copies the new value into LabelCtrl.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ATPlate : ContentView
    {
        public static readonly BindableProperty PlateNumberProperty =
            BindableProperty.Create(nameof(PlateNumber), typeof(string), typeof(ATPlate), null, BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var control = (ATPlate)bindable;
                    // The callback runs only when the value actually changes, so the label keeps
                    // its XAML text until then.
                    control.LabelCtrl.Text = (string)newValue;
                });

        public string PlateNumber
        {
            get => (string)GetValue(PlateNumberProperty);
            set => SetValue(PlateNumberProperty, value);
        }

        public ATPlate()
        {
            InitializeComponent();
        }
    }
}
