/*
 * Code-behind for a content view whose layout is defined in XAML and compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ChooseDateContentView : ContentView {
        public ChooseDateContentView() {
            // Builds the XAML layout; named elements stay unset until this call returns.
            InitializeComponent();
        }
    }
}
