/*
 * Code-behind for a StackLayout whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDropOffHeaderView : StackLayout
    {
        public OrderDropOffHeaderView()
        {
            // Builds the children declared in XAML, which do not exist before this call.
            InitializeComponent();
        }
    }
}
