/*
 * Code-behind for a Xamarin.Forms page that builds its compiled XAML layout and keeps content
 * within the iOS safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationPersonalDataPage : ContentPage
    {
        public RegistrationPersonalDataPage()
        {
            InitializeComponent();
            // The iOS-specific setting insets content away from the notch and home indicator;
            // other platforms do not apply it.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);
        }
    }
}
