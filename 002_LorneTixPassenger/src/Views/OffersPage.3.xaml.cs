using LorneTix.Passenger.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OffersPage : ContentPage
    {
        /// <summary>
        /// Page layout, tabs and list rows come entirely from OffersPage.xaml.
        /// </summary>
        public OffersPage()
        {
            // Must run first; named elements like offersList are null until then.
            InitializeComponent();
        }
    }
}
