/*
 * Code-behind for a Xamarin.Forms content page whose layout comes from build-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfferInitialPage : ContentPage
    {
        public OfferInitialPage()
        {
            // Creates the XAML-declared controls; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
