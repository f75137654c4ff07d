/*
 * Code-behind for a footer StackLayout with no logic beyond loading XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseLocationsFooterView : StackLayout
    {
        public ChooseLocationsFooterView()
        {
            // Instantiates the children declared in the XAML.
            InitializeComponent();
        }
    }
}
