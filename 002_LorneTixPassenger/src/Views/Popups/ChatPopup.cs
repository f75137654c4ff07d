/*
 * Shows a chat popup for one booking and keeps its message list scrolled to the newest entry. Show
 * builds the page, pushes it onto the popup stack and returns the view model the constructor
 * created, so callers can drive it; each appearance asks that view model to refresh the chat.
 */
using System.Reactive;
using System.Threading.Tasks;
using Rensaria.Services.Abstractions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatPopup : PopupPage
    {
        public static async Task<ChatPopupViewModel> Show(long bookingId,
            IMessagingService messagingService, string driverPhoto, string clientPhoto, string driverName, System.Action onClosed)
        {
            // Background taps do not dismiss this popup.
            ChatPopup popup = new ChatPopup(bookingId, messagingService, driverPhoto, clientPhoto, driverName, onClosed)
            {
                CloseWhenBackgroundIsClicked = false
            };
            await PopupNavigation.Instance.PushAsync( popup);
            return popup.BindingContext as ChatPopupViewModel;
        }
        
        readonly ChatPopupViewModel _viewModel;

        public ChatPopup(long bookingId, IMessagingService messagingService, string driverPhoto, string clientPhoto, string driverName, System.Action onClosed)
        {
            InitializeComponent();

            BindingContext =
                _viewModel = new ChatPopupViewModel(bookingId, messagingService, driverPhoto, clientPhoto, driverName, onClosed);
            _viewModel.Messages.CollectionChanged += (sender, e) =>
            {
                // Skips an empty list, such as after a clear, where the last index would be -1.
                if (_viewModel.Messages.Count - 1 >= 0)
                {
                    var messageLogEntryViewModel = _viewModel.Messages[_viewModel.Messages.Count - 1];
                    // The scroll is posted to the main thread whichever thread changed the
                    // collection.
                    MainThread.BeginInvokeOnMainThread(
                        () => MessagesListView.ScrollTo(messageLogEntryViewModel, ScrollToPosition.End, true));
                }
            };
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance and is skipped when the command is null.
            _viewModel.RefreshChatCommand?.Execute();
        }
    }
}
