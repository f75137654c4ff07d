/*
 * Code-behind for a footer ContentView whose whole layout is defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseDateFooterView : ContentView
    {
        public ChooseDateFooterView()
        {
            // Loads the child views declared in the paired XAML.
            InitializeComponent();
        }
    }
}
