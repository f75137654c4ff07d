/*
 * ContentView code-behind whose layout is built entirely from the paired XAML by
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmPickupFooterView : ContentView
    {
        public ConfirmPickupFooterView()
        {
            InitializeComponent();
        }
    }
}
