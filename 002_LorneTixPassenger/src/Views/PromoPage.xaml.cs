/*
 * Code-behind for a Xamarin.Forms page whose layout comes entirely from its compiled XAML.
 */
using LorneTix.Passenger.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PromoPage : ContentPage
    {
        public PromoPage()
        {
            // Builds the XAML-defined content; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
