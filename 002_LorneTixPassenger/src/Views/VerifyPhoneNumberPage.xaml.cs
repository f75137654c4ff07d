/*
 * A Xamarin.Forms page that keeps its content inside the iOS safe area and focuses digitView
 * whenever the page appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using LorneTix.Passenger.Controls;

namespace LorneTix.Passenger.Views
{
	public partial class VerifyPhoneNumberPage : ContentPage
	{
		public VerifyPhoneNumberPage()
		{
			InitializeComponent();

            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

            // Done here, not in the constructor, so focus returns each time the page is shown
            // again.
            digitView.Focus();
		}
	}
}
