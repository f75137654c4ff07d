/*
 * Code-behind for the legal page; its constructor only loads the compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LegalPage : ContentPage
    {
        public LegalPage()
        {
            InitializeComponent();
        }
    }
}
