/*
 * Shows a popup where the user enters or edits text, then hands that text to a callback. Each
 * static Show method builds the page, either prefilled with existing notes or with a label and
 * placeholder, and pushes it onto the popup stack. The button handler closes the popup and then
 * passes the editor's text to the callback.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;

namespace LorneTix.Passenger.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingNotesPopup : PopupPage
    {
        /// <summary>
        /// Set while the button handler runs, so a second tap during the pop is ignored.
        /// </summary>
        bool _isActionExecuting;
        readonly Action<string> _okAction;
        
        public BookingNotesPopup(string labelText, string placeholderText, Action<string> okAction)
        {
            InitializeComponent();

            _okAction = okAction;
            LabelCtrl.Text = labelText;
            EditorCtrl.Placeholder = placeholderText;
        }

        /// <summary>
        /// Leaves the label and placeholder as the XAML sets them.
        /// </summary>
        public BookingNotesPopup(string notes, Action<string> okAction)
        {
            InitializeComponent();
            EditorCtrl.Text = notes;
            _okAction = okAction;
        }

        public static async Task Show(string notes, Action<string> okAction)
        {
            var page = new BookingNotesPopup(notes, okAction);
            await PopupNavigation.Instance.PushAsync(page);
        }

        public static async Task Show(string labelText, string placeholderText, Action<string> okAction)
        {
            var page = new BookingNotesPopup(labelText, placeholderText, okAction);
            await PopupNavigation.Instance.PushAsync(page);
        }

        async void OnButtonClicked(object sender, EventArgs e)
        {
            if (_isActionExecuting)
                return;

            try
            {
                _isActionExecuting = true;

                await PopupNavigation.Instance.PopAsync();

                // Runs only after the pop completes, and is skipped if no callback was given.
                _okAction?.Invoke(EditorCtrl.Text);
            }
            finally
            {
                // Cleared even if the pop or the callback throws, so the button can still respond.
                _isActionExecuting = false;
            }
           
        }
    }
}
