/*
 * Code-behind for a header StackLayout whose children all come from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseDateHeaderView : StackLayout
    {
        public ChooseDateHeaderView()
        {
            // Creates the children declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
