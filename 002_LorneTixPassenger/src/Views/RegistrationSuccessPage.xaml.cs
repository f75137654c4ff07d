/*
 * Builds a page from its compiled XAML and, on iOS, keeps its content inside the screen's safe
 * area, clear of notches and rounded corners.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Prism.Mvvm;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationSuccessPage : ContentPage
    {
        public RegistrationSuccessPage()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
