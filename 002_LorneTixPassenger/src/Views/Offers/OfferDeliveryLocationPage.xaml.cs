/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views.Offers {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfferDeliveryLocationPage : ContentPage {

        public OfferDeliveryLocationPage() {
            // Builds the XAML controls; named elements are unusable before this call.
            InitializeComponent();
        }
    }
}
