/*
 * Runs the chat for one booking. The constructor fixes the booking id, the photos and the driver
 * name, and wires the send, refresh and close commands. A reload comes from the refresh command or
 * from a TextMessage push accepted by CanProcess, and each reload replaces the whole list with the
 * server log. Sending appends the sent text locally instead of reloading. List changes are posted
 * to the main thread. Closing pops the top popup and then calls the owner's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorneTix.Passenger.Interfaces;
using MvvmHelpers;
using Prism.Commands;
using Prism.Mvvm;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Internals;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace LorneTix.Passenger.Views.Popups
{
    /// <summary>
    /// The chat between the passenger and the driver of one booking. While the popup is open it
    /// takes the TextMessage pushes and reloads the conversation for them.
    /// </summary>
    public class ChatPopupViewModel : BindableBase, INotificationProcessor
    {
        private readonly long _bookingId;
        private readonly IMessagingService _messagingService;
        /// <summary>
        /// Invoked only after the popup has been popped; it may be null.
        /// </summary>
        private readonly Action _onClosed;
        private string _outGoingText;
        private bool _isRefreshing;

        public ChatPopupViewModel(long bookingId, IMessagingService messagingService, string driverPhoto, string clientPhoto, string driverName, Action onClosed)
        {
            _bookingId = bookingId;
            _messagingService = messagingService;
            _onClosed = onClosed;

            IncomingPhoto = driverPhoto;
            OutgoingPhoto = clientPhoto;
            IncomingName = driverName;

            RefreshChatCommand = new DelegateCommand(async () => await RefreshChatAsync());

            // Blank text is never sent.
            SendCommand = new DelegateCommand(async () => await SendAsync(), () => !string.IsNullOrWhiteSpace(OutGoingText))
                .ObservesProperty(() => OutGoingText);

            CloseCommand = new DelegateCommand(async () =>
            {
                // PopAsync removes the topmost popup, so this relies on the chat being on top of
                // the popup stack.
                await PopupNavigation.Instance.PopAsync();
                _onClosed?.Invoke();
            });
        }

        public ObservableRangeCollection<MessagingLogEntryViewModel> Messages { get; } = new ObservableRangeCollection<MessagingLogEntryViewModel>();

        public string IncomingPhoto { get; }

        public string OutgoingPhoto { get; }

        public string IncomingName { get; }

        public string OutGoingText
        {
            get => _outGoingText;
            set => SetProperty(ref _outGoingText, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public DelegateCommand RefreshChatCommand { get; }

        public DelegateCommand SendCommand { get; }

        public DelegateCommand CloseCommand { get; }

        public Task<bool> CanProcess(IDictionary<string, object> args)
        {
            // For example, {"Type": "TextMessage"} is accepted, while null args, a missing Type or
            // a non-string value are not. The match is exact and case-sensitive.
            return Task.FromResult(args != null && args.TryGetValue("Type", out var type) && (type as string) == "TextMessage");
        }

        public Task ProcessNotification(IDictionary<string, object> args)
        {
            // Every accepted push reloads the full log instead of adding the pushed text.
            return RefreshChatAsync();
        }

        /// <summary>
        /// Replaces the messages with the booking's log, oldest first. A failed load keeps the
        /// messages shown.
        /// </summary>
        private async Task RefreshChatAsync()
        {
            try
            {
                IsRefreshing = true;

                var log = await _messagingService.GetMessagingLogFromBookingId(_bookingId);
                // A null log becomes an empty list, which clears the shown messages. Sorting by
                // send time puts the oldest message first.
                var messages = (log ?? new List<MessagingLogEntryViewModel>()).OrderBy(x => x.SendDateTimeUtc).ToList();

                // The replace is only queued on the main thread, so it can still be pending when
                // IsRefreshing turns false.
                Device.BeginInvokeOnMainThread(() => Messages.ReplaceRange(messages));
            }
            catch (Exception exception)
            {
                // The error popup shows the exception's message text and is opened on the main
                // thread.
                Device.BeginInvokeOnMainThread(async () => await DialogPopup.ShowError("Error", exception.Message));
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// The sent text joins the list as an outgoing message and the box is cleared only once
        /// the server has taken it.
        /// </summary>
        private async Task SendAsync()
        {
            // Captured before the await, so the added message carries exactly the text that was
            // sent.
            var text = OutGoingText;

            try
            {
                await _messagingService.SendTextMessageAsClient(_bookingId, text);

                // Clearing the box also disables SendCommand through its observed property.
                OutGoingText = null;
                // The local copy is stamped with the device's UTC time; the next refresh replaces
                // it with the logged entry.
                Device.BeginInvokeOnMainThread(() => Messages.Add(new MessagingLogEntryViewModel
                {
                    Incoming = false,
                    Payload = text,
                    SendDateTimeUtc = DateTime.UtcNow
                }));
            }
            catch (Exception exception)
            {
                // On failure the box keeps its text, so the user can send it again.
                await DialogPopup.ShowError("Error", exception.Message);
            }
        }
    }
}
