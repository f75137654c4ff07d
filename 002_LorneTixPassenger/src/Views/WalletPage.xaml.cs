/*
 * Code-behind whose constructor loads this partial class's XAML layout, compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalletPage
    {
        public WalletPage()
        {
            InitializeComponent();
        }
    }
}
