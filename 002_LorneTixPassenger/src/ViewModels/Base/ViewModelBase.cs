/*
 * Base class for the Prism page view models. It holds the navigation, dialog and settings services
 * that subclasses pass in, and exposes a bindable busy flag and title. Page margins are derived
 * from the static PageInsets shared by all pages. SafeExecuteAsync and SafeExecute run work so
 * that any exception is reported through TrackError to App Center Crashes and shown in a
 * DialogPopup instead of reaching the caller. The navigation and notification hooks do nothing
 * unless a subclass overrides them.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LorneTix.Passenger.Interfaces;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.Views.Popups;
using Microsoft.AppCenter.Crashes;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Rensaria.Services.Abstractions;
using Xamarin.Forms;

namespace LorneTix.Passenger.ViewModels.Base
{
    /// <summary>
    /// Base of the page view models: the navigation, dialog and settings services, the busy flag,
    /// error reporting and the page insets.
    /// </summary>
    public abstract class ViewModelBase : BindableBase, INavigationAware, INotificationProcessor
    {
        private bool _isBusy;
        private string _title;

        /// <summary>
        /// Safe-area insets of the device, read once by the first page that appears.
        /// </summary>
        public static Thickness PageInsets { get; set; }

        public INavigationService NavigationService { get; }

        protected IPageDialogService PageDialogService { get; }

        protected ISettingsService SettingsService { get; }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// Only the top and bottom insets are used, e.g. insets of top 44 and bottom 34 give a
        /// margin of 0,44,0,34. Both margins are computed on each read, and setting PageInsets
        /// raises no change for them.
        /// </summary>
        public Thickness PageMargin => new Thickness(0, PageInsets.Top, 0, PageInsets.Bottom);

        public Thickness MenuPadding => new Thickness(0, PageInsets.Top, 0, 0);

        protected ViewModelBase(INavigationService navigationService, IPageDialogService pageDialogService, ISettingsService settingsService)
        {
            NavigationService = navigationService;
            PageDialogService = pageDialogService;
            SettingsService = settingsService;
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public virtual Task<bool> CanProcess(IDictionary<string, object> args)
        {
            // By default a view model reports that it cannot handle a notification.
            return Task.FromResult(false);
        }

        public virtual Task ProcessNotification(IDictionary<string, object> args)
        {
            return Task.CompletedTask;
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            // The lambda body must be a member access such as () => Title; any other body makes
            // the cast throw InvalidCastException.
            RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        /// <summary>
        /// Runs the action with IsBusy set; a failure is shown in an error dialog.
        /// </summary>
        protected async Task SafeExecuteAsync(Func<Task> func)
        {
            try
            {
                // IsBusy is set inside the try, so the finally clears it whether SafeExecute
                // completes or throws.
                IsBusy = true;
                await SafeExecute(func);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Runs the action and shows a failure in an error dialog, leaving IsBusy alone.
        /// </summary>
        protected async Task SafeExecute(Func<Task> func)
        {
            try
            {
                await func();
            }
            catch (NavigationException e)
            {
                TrackError(e);
                // A NavigationException uses its own message as the dialog title and the inner
                // exception's message, or null, as the text. It must be caught before the general
                // Exception.
                await DialogPopup.ShowError(e.Message, e.InnerException?.Message, "Ok", null);
            }
            catch (Exception e)
            {
                TrackError(e);
                // Any other failure is shown under the title "Error". Nothing is rethrown, so the
                // awaiting caller continues normally.
                await DialogPopup.ShowError("Error", e.Message, "Ok", null);
            }
        }

        protected Task SafeExecute(Action action)
        {
            return SafeExecute(() =>
            {
                // The action runs inside the wrapper, so its exceptions are caught and shown the
                // same way.
                action();
                return Task.CompletedTask;
            });
        }

        public void TrackError(Exception exception)
        {
            Crashes.TrackError(exception);
        }

        public void TrackError(string message, Exception exception)
        {
            // The message travels as a "Message" property on the error report.
            Crashes.TrackError(exception, new Dictionary<string, string> { { "Message", message } });
        }
    }
}
