/*
 * Xamarin.Forms page whose interface comes entirely from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddPaymentMethodPage : ContentPage
	{
		public AddPaymentMethodPage()
		{
			// Must run first in the constructor, because the controls declared in the XAML do not
			// exist until it does.
			InitializeComponent();
		}
	}
}
