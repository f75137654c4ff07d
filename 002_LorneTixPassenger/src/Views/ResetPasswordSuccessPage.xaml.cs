/*
 * Builds a XAML-compiled page that loads its markup, then keeps its content inside the iOS safe
 * area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ResetPasswordSuccessPage : ContentPage
    {
        public ResetPasswordSuccessPage ()
        {
            InitializeComponent ();
            // This is an iOS platform-specific setting, so it only affects layout on iOS, where it
            // keeps content clear of the notch and status bar.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }
    }
}
