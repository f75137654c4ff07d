using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlFilePath("Views/LocationRequiredPage.xaml")]
    public partial class LocationRequiredPage : ContentPage
    {
        public LocationRequiredPage()
        {
            // Loads the XAML, whose AutowireViewModel setting attaches the Prism view model.
            InitializeComponent();
        }
    }
}
