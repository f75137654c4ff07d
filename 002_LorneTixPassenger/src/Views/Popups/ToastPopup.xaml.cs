/*
 * Shows short toast messages as popups on the Rg.Plugins.Popup navigation stack. The parameterless
 * Show pushes a default toast that a background tap can close and removes it after two seconds if
 * it is still stacked. The other Show overload sets the frame colour and text and pushes the toast
 * without a timed close.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace LorneTix.Passenger.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToastPopup : PopupPage
    {
        public ToastPopup()
        {
            InitializeComponent();
        }

        public ToastPopup(Color frameColor, string popupText)
        {
            // Must run before the next two lines, because it builds the ToastFrame and PopupLabel
            // elements they set.
            InitializeComponent();
            ToastFrame.BackgroundColor = frameColor;
            PopupLabel.Text = popupText;
        }

        public static async Task Show()
        {
            var popup = new ToastPopup
            {
                CloseWhenBackgroundIsClicked = true,
            };

            await PopupNavigation.Instance.PushAsync(popup, true);

            // The toast stays visible for 2000 ms before removal.
            await Task.Delay(2000);

            // A background tap may already have closed this toast, and another popup may lie on top
            // of it; only this toast is removed.
            if (PopupNavigation.Instance.PopupStack.Contains(popup))
            {
                await PopupNavigation.Instance.RemovePageAsync(popup, true);
            }

        }

        public static async Task Show(Color frameColor, string popupText)
        {
            // Background taps neither close this toast nor get blocked by it; they pass through to
            // the page underneath.
            var popup = new ToastPopup(frameColor, popupText)
            {
                CloseWhenBackgroundIsClicked = false,
                BackgroundInputTransparent = true
            };

            await PopupNavigation.Instance.PushAsync(popup, true);
        }
    }
}
