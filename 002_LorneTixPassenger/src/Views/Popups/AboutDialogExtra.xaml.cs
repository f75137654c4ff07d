/*
 * Shows an HTML message in a web view beside a fixed image, with an OK button and an optional
 * call-us button. The static Show builds the page and pushes it, animated, onto the popup stack.
 * Each button runs its callback first and then pops the popup.
 */
using LorneTix.Passenger.Services;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutDialogExtra : PopupPage
    {
        private readonly Action _okAction;
        private readonly Action _onCallUsAction;

        public static async Task Show(string message, string buttonText, Action okAction = null, double fontSize = 12, bool closeWhenBackgroundIsClicked = true, Action onCallUsAction = null)
        {
            // The background-tap setting is applied through the initializer because the
            // constructor takes no such parameter.
            var messageDialog = new AboutDialogExtra(message, buttonText, okAction, fontSize, onCallUsAction)
            {
                CloseWhenBackgroundIsClicked = closeWhenBackgroundIsClicked
            };
            await PopupNavigation.Instance.PushAsync(messageDialog, true);
        }

        public AboutDialogExtra(string message, string buttonText, Action okAction = null, double fontSize = 12, Action onCallUsAction = null)
        {
            InitializeComponent();
            _okAction = okAction;
            _onCallUsAction = onCallUsAction;
            ImageCtrl.Source = ImageSource.FromFile("dlg_about.png");
            HtmlWebViewSource htmlSource = new HtmlWebViewSource();
            htmlSource.Html = message;
            webView.Source = htmlSource;
            ButtonCtrl.Text = buttonText;
            // The call-us button is visible only when a callback was supplied.
            ButtonCallUsCtrl.IsVisible = _onCallUsAction != null;
        }

        private async void OnButtonClicked(object sender, EventArgs e)
        {
            // A null OK callback still closes the popup.
            _okAction?.Invoke();
            await PopupNavigation.Instance.SafePopAsync();
        }
        
        private async void OnCallUsButtonClicked(object sender, EventArgs e)
        {
            // This guard makes the handler do nothing, not even close the popup, when no callback
            // was supplied.
            if(_onCallUsAction == null)
                return;

			_onCallUsAction.Invoke();
			await PopupNavigation.Instance.SafePopAsync();
        }
    }
}
