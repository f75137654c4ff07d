/*
 * Code-behind for a XAML page; its only work is loading the compiled layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfferDetailsPage : ContentPage
    {
        public OfferDetailsPage()
        {
            // Builds the page's controls from its compiled XAML markup.
            InitializeComponent();
        }
    }
}
