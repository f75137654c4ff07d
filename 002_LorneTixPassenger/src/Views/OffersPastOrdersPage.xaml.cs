/*
 * Code-behind for a Xamarin.Forms page whose layout lives entirely in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OffersPastOrdersPage : ContentPage
    {
        public OffersPastOrdersPage()
        {
            // Loads the XAML-defined controls; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
