/*
 * Builds a XAML-defined page that the hardware back button cannot leave.
 */
using LorneTix.Passenger.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Secure3dPage : ContentPage
	{
		public Secure3dPage ()
		{
			InitializeComponent ();
		}

		protected override bool OnBackButtonPressed()
        {
			// Returning true marks the back press as handled, so the default pop does not run.
			return true;
        }
	}
}
