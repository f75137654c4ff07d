/*
 * A Xamarin.Forms Grid whose content is defined in its paired, build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriverFoundOverlayView : Grid
    {
        public DriverFoundOverlayView()
        {
            // Creates the children declared in the XAML.
            InitializeComponent();
        }
    }
}
