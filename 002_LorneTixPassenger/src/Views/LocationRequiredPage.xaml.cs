/*
 * Code-behind for a content page whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationRequiredPage : ContentPage
    {
        public LocationRequiredPage()
        {
            // Builds the controls declared in the page's XAML before the page can be used.
            InitializeComponent();
        }
    }
}
