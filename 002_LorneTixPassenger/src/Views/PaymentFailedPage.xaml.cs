/*
 * Loads a page from its XAML and keeps the device back button from leaving it.
 */
namespace LorneTix.Passenger.Views
{
	using Xamarin.Forms;

	/// <summary>The PaymentFailedPage.</summary>
	public partial class PaymentFailedPage : ContentPage
	{
		public PaymentFailedPage() => this.InitializeComponent();

		/// <summary>
		/// Returning true marks the back press as handled, so Xamarin.Forms does not pop the page.
		/// </summary>
		protected override bool OnBackButtonPressed() => true;
	}
}
