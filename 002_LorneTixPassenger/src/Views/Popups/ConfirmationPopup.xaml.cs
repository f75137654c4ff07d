/*
 * Asks a question in a popup. The static Show builds the page, sets its texts and commands, and
 * pushes it. Each property setter raises a change notification, so the XAML bindings pick up
 * values assigned after InitializeComponent. A null callback leaves its button doing nothing.
 */
using System;
using System.Threading.Tasks;
using Prism.Commands;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views.Popups
{
    /// <summary>
    /// A question with an accept and a decline button. Neither button closes the popup; the
    /// commands have to.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmationPopup : PopupPage
    {
        private string _text;
        private string _acceptText;
        private string _declineText;
        private DelegateCommand _acceptCommand;
        private DelegateCommand _declineCommand;

        public static async Task Show(string text, string acceptText, string declineText, Func<Task> onAccept, Func<Task> onDecline)
        {
            // Tapping the background does not close the page, so the question stays until a
            // callback ends it.
            var page = new ConfirmationPopup
            {
                CloseWhenBackgroundIsClicked = false,
                Text = text,
                AcceptText = acceptText,
                DeclineText = declineText,
                AcceptCommand = new DelegateCommand(async () => await (onAccept?.Invoke() ?? Task.CompletedTask)),
                DeclineCommand = new DelegateCommand(async () => await (onDecline?.Invoke() ?? Task.CompletedTask))
            };

            // Returns once the popup is shown, not when a button is tapped; the answer arrives
            // only through the callbacks.
            await PopupNavigation.Instance.PushAsync(page);
        }

        public ConfirmationPopup()
        {
            InitializeComponent();
        }

        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                // With no argument, OnPropertyChanged uses the calling member's name, here Text.
                OnPropertyChanged();
            }
        }

        public string AcceptText
        {
            get => _acceptText;
            set
            {
                _acceptText = value;
                OnPropertyChanged();
            }
        }

        public string DeclineText
        {
            get => _declineText;
            set
            {
                _declineText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set once by Show; the change notification lets the accept button's binding receive the
        /// command.
        /// </summary>
        public DelegateCommand AcceptCommand
        {
            get => _acceptCommand;
            set
            {
                _acceptCommand = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand DeclineCommand
        {
            get => _declineCommand;
            set
            {
                _declineCommand = value;
                OnPropertyChanged();
            }
        }
    }
}
