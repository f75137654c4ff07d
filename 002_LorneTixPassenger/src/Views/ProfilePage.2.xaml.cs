using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// Code-behind only; the layout comes from the XAML compiled at build.
        /// </summary>
        public ProfilePage()
        {
            // Must run first so XAML-named elements exist before use.
            InitializeComponent();
        }
    }
}
