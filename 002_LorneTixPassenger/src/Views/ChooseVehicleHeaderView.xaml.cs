/*
 * Code-behind for a StackLayout whose children come from its paired XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseVehicleHeaderView : StackLayout
    {
        public ChooseVehicleHeaderView()
        {
            InitializeComponent();
        }
    }
}
