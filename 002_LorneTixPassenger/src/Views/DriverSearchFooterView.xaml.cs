/*
 * Grid-based view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriverSearchFooterView : Grid
    {
        public DriverSearchFooterView()
        {
            // Builds the XAML-declared children; without this call the grid stays empty.
            InitializeComponent();
        }
    }
}
