/*
 * Code-behind for a ContentView; InitializeComponent loads its XAML-declared content, compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseVehicleOverlayView : ContentView
    {
        public ChooseVehicleOverlayView()
        {
            InitializeComponent();
        }
    }
}
