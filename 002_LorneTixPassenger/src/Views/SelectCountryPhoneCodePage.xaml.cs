/*
 * Loads the page's XAML layout and adjusts it for iOS.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
	public partial class SelectCountryPhoneCodePage : ContentPage
	{
		public SelectCountryPhoneCodePage()
		{
			InitializeComponent();
			// Applies only on iOS, and insets the content so it stays clear of the notch and home
			// indicator.
			On<iOS>().SetUseSafeArea(true);
		}
	}
}
