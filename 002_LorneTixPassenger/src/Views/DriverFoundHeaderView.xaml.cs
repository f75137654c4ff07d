/*
 * Code-behind for a StackLayout header whose child views come from XAML compiled at build time.
 */
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriverFoundHeaderView : StackLayout
    {
        public DriverFoundHeaderView()
        {
            // Builds the children declared in XAML; without this call the layout stays empty.
            InitializeComponent();
        }
    }
}
