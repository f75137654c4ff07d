/*
 * Code-behind pairing a StackLayout view with its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmPickupHeaderView : StackLayout
    {
        public ConfirmPickupHeaderView()
        {
            // Builds the XAML-declared children before the view is used.
            InitializeComponent();
        }
	}
}
