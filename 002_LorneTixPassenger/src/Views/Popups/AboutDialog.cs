/*
 * Shows a popup with a fixed image, a message, an OK button and an optional call-us button. The
 * static Show method builds the dialog and pushes it onto the popup stack, and each button runs
 * its callback before the dialog pops itself.
 */
using System;
using System.Threading.Tasks;
using LorneTix.Passenger.Services;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutDialog : PopupPage
    {
        /// <summary>
        /// Optional; when null, the OK button only closes the dialog.
        /// </summary>
        private readonly Action _okAction;
        private readonly Action _onCallUsAction;

        public static async Task Show(string message, string buttonText, Action okAction = null, double fontSize = 12, bool closeWhenBackgroundIsClicked = true, Action onCallUsAction = null)
        {
            // When CloseWhenBackgroundIsClicked is true, tapping outside dismisses the popup
            // without ever invoking okAction.
            var dialog = new AboutDialog(message: message, buttonText: buttonText, okAction: okAction, fontSize: fontSize, onCallUsAction: onCallUsAction) { CloseWhenBackgroundIsClicked = closeWhenBackgroundIsClicked };
            await PopupNavigation.Instance.PushAsync(dialog, true);
        }

        public AboutDialog(string message, string buttonText, Action okAction = null, double fontSize = 12, Action onCallUsAction = null)
        {
            InitializeComponent();

            _okAction = okAction;
            _onCallUsAction = onCallUsAction;

            ImageCtrl.Source = ImageSource.FromFile("dlg_about.png");

            MessageCtrl.Text = message;
            MessageCtrl.FontSize = fontSize;
            ButtonCtrl.Text = buttonText;

            // The call-us button is visible only when a callback was supplied.
            ButtonCallUsCtrl.IsVisible = _onCallUsAction != null;
        }

        private async void OnButtonClicked(object sender, EventArgs e)
        {
            // The callback runs while the dialog is still on the popup stack, before it is popped.
            _okAction?.Invoke();
            await PopupNavigation.Instance.SafePopAsync();
        }

        private async void OnCallUsButtonClicked(object sender, EventArgs e)
        {
            // With no callback, the tap does nothing and the dialog stays open.
            if (_onCallUsAction == null) return;

            _onCallUsAction();
            await PopupNavigation.Instance.SafePopAsync();
        }
    }
}
