/*
 * Shows a modal popup with an icon, a title, an optional subtitle and a single button. The static
 * helpers pick an icon file and default text, then all funnel into the five-argument Show, which
 * builds the page and pushes it onto the popup stack. Pressing the button pops the popup and then
 * runs the caller's callback, if one was given.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DialogPopup : PopupPage
    {
        /// <summary>
        /// Callback run after the popup closes; when null, the button only closes the popup.
        /// </summary>
        private readonly Action _okAction;

        /// <summary>
        /// The four preset helpers differ only in the image file name they pass on.
        /// </summary>
        public static Task ShowSuccess(string title, string subTitle = null, string actionText = "OK", Action action = null)
        {
            return Show(@"dlg_success.png", title, subTitle, actionText, action);
        }

        public static Task ShowWarning(string title, string subTitle = null, string actionText = "OK", Action action = null)
        {
            return Show(@"dlg_warning.png", title, subTitle, actionText, action);
        }

        public static Task ShowError(string title, string subTitle = null, string actionText = "OK", Action action = null)
        {
            return Show(@"dlg_cancel.png", title, subTitle, actionText, action);
        }

        public static Task ShowMask(string title, string subTitle = null, string actionText = "OK", Action action = null)
        {
            return Show(@"mask.png", title, subTitle, actionText, action);
        }

        public static Task Show(string icon, string title)
        {
            return Show(icon, title, null, @"OK", null);
        }

        public static Task Show(string icon, string title, Action okAction)
        {
            return Show(icon, title, null, @"OK", okAction);
        }

        public static Task Show(string icon, string title, string buttonText, Action okAction)
        {
            return Show(icon, title, null, buttonText, okAction);
        }

        /// <summary>
        /// The returned task completes once the push finishes, not when the user presses the
        /// button.
        /// </summary>
        public static async Task Show(string icon, string title, string subTitle, string buttonText, Action okAction = null)
        {
            var page = new DialogPopup(
                icon,
                title,
                subTitle,
                buttonText,
                okAction)
            {
                CloseWhenBackgroundIsClicked = false
            };

            await PopupNavigation.Instance.PushAsync(page);
        }

        private DialogPopup(string icon, string titleText, string subtitleText, string buttonText, Action okAction)
        {
            InitializeComponent();
            
            ImageCtrl.Source = ImageSource.FromFile(icon);
            TitleCtrl.Text = titleText;
            // A subtitle that is null, empty or whitespace such as " " hides the label.
            SubTitleCtrl.IsVisible = !string.IsNullOrWhiteSpace(subtitleText);
            SubTitleCtrl.Text = subtitleText;
            ButtonCtrl.Text = buttonText;
            _okAction = okAction;
        }

        private async void OnButtonClicked(object sender, EventArgs e)
        {
            // Popping before invoking means a popup pushed by the action becomes the new top and
            // is not the one removed here.
            await PopupNavigation.Instance.PopAsync();
            _okAction?.Invoke();
        }
    }
}
