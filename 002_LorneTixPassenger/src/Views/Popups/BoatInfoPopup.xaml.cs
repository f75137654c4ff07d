/*
 * Shows a caller-supplied boat image in a popup that removes itself from the popup stack when its
 * image button is clicked.
 */
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BoatInfoPopup
    {
        public BoatInfoPopup(string boatImage)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates ImageCtrl.
            ImageCtrl.Source = boatImage;
        }

        void ImageButton_OnClicked(object sender, System.EventArgs e)
        {
            // Not awaited, so the handler returns before the popup has closed.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
