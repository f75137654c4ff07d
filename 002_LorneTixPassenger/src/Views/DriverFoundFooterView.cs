/*
 * A StackLayout footer view whose layout comes from XAML compiled at build time.
 */
using LorneTix.Passenger.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriverFoundFooterView : StackLayout
    {
        public DriverFoundFooterView()
        {
            // Builds the XAML-defined children, so they exist only after this call.
            InitializeComponent();
        }
    }
}
