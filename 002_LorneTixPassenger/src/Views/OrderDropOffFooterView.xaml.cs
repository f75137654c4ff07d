/*
 * Code-behind for a Grid-based footer view whose layout lives in the paired compiled XAML.
 */
using LorneTix.Passenger.Controls;
using Prism.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDropOffFooterView : Grid
    {
        public OrderDropOffFooterView()
        {
            // Builds the children declared in XAML; without this call the grid stays empty.
            InitializeComponent();
        }
    }
}
