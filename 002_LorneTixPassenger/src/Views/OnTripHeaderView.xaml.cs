/*
 * Code-behind for a StackLayout header whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnTripHeaderView : StackLayout
    {
        public OnTripHeaderView()
        {
            // Loads the XAML-declared children; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
