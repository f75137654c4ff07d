/*
 * Holds the contact screen: an email form, a phone call, a link to the legal page and a helper
 * that moves focus. EmailUsCommand is enabled only while name, subject and message are all
 * non-blank. ObservesProperty re-checks this after each of those properties changes through
 * SetProperty. Each action runs through SafeExecuteAsync.
 */
using System;
using Rensaria.Services.Abstractions;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace LorneTix.Passenger.ViewModels
{
    public class ContactUsPageViewModel : ViewModelBase
    {
        #region Fields

        private string _name;
        private string _subject;
        private string _message;

        /// <summary>
        /// Kept with spaces for display. CallTorrizo strips them before dialing: "+30 210 555
        /// 0100" becomes "+302105550100".
        /// </summary>
        public const string PhoneNumberDisplay = "+30 210 555 0100";
        #endregion

        #region Properties

        /// <summary>
        /// Fixed recipient placed into the mailto URI built by EmailUs.
        /// </summary>
        public string EMail { get { return "contact@rides.example"; } }

        public string Name
        {
            get { return _name; }
            // SetProperty raises the change notification that the constructor's ObservesProperty
            // calls rely on to re-query EmailUsCommand.
            set { SetProperty(ref _name, value); }
        }

        public string Subject
        {
            get { return _subject; }
            set { SetProperty(ref _subject, value); }
        }

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        #endregion

        #region Commands

        public DelegateCommand EmailUsCommand { get; }

        public DelegateCommand LegalCommand { get; }

        public DelegateCommand CallTorrizoCommand { get; }
        public DelegateCommand<View> FocusCommand { get; }


        #endregion

        #region Constructors

        public ContactUsPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ISettingsService settingsService)
            : base(navigationService, pageDialogService, settingsService)
        {
            // With Name "Ana", Subject "Refund" and a blank or whitespace Message, the command
            // stays disabled until Message gets text.
            EmailUsCommand = new DelegateCommand(
                async () =>
                {
                    await SafeExecuteAsync(EmailUs);
                },
                () => !string.IsNullOrWhiteSpace(Name) && !string.IsNullOrWhiteSpace(Subject) && !string.IsNullOrWhiteSpace(Message))
                .ObservesProperty(() => Name)
                .ObservesProperty(() => Subject)
                .ObservesProperty(() => Message);

            LegalCommand = new DelegateCommand(
                async () =>
                {
                    await SafeExecuteAsync(NavigateToLegal);
                });

            CallTorrizoCommand = new DelegateCommand(
                async () =>
                {
                    await SafeExecuteAsync(CallTorrizo);
                });

            // Moves keyboard focus to the given view, for example the next field in the form. A
            // null view is ignored.
            FocusCommand = new DelegateCommand<View>(
                (view) =>
                {
                    view?.Focus();
                });
        }

        #endregion

        #region Methods

        /// <summary>
        /// PhoneDialer.Open runs synchronously, so a completed task is returned to fit the
        /// Task-returning delegate that SafeExecuteAsync takes.
        /// </summary>
        private Task CallTorrizo()
        {
            PhoneDialer.Open(PhoneNumberDisplay.Replace(" ", ""));
            return Task.CompletedTask;
        }

        private async Task NavigateToLegal()
        {
            await NavigationService.NavigateToViewModelAsync<LegalPageViewModel>();
        }

        private Task EmailUs()
        {
            // Name "Ana" and Subject "Refund" give the subject line "Refund from Ana".
            var subject = Subject + " from " + Name;

            // Opens the platform mail app with the recipient, subject and body already filled in,
            // escaped so that characters such as & or # stay in the text.
            Device.OpenUri(new Uri("mailto:" + EMail + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(Message)));

            return Task.CompletedTask;
        }

        #endregion
    }
}
