// Stand-in for Acr.UserDialogs: UserDialogs.Instance shows action sheets and alerts on the current
// Forms page (on the main thread) and writes toasts to the device log.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials.Hosting;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);

        Task AlertAsync(string message, string title, string okText);

        IDisposable Toast(string message);
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; } = new UserDialogs();

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            cancelToken?.ThrowIfCancellationRequested();
            return Device.InvokeOnMainThreadAsync(() => CurrentPage().DisplayActionSheet(title, cancel, destructive, buttons));
        }

        public Task AlertAsync(string message, string title, string okText)
        {
            return Device.InvokeOnMainThreadAsync(() => CurrentPage().DisplayAlert(title, message, okText ?? "OK"));
        }

        public IDisposable Toast(string message)
        {
            // Only a device log entry is written; unlike Acr.UserDialogs, no toast shows on
            // screen, and disposing the result does nothing.
            DeviceHost.Log("toast", message);
            return new ShownToast();
        }

        private static Page CurrentPage()
        {
            var page = Application.Current?.MainPage ?? throw new InvalidOperationException("No page is shown.");
            page = page.Navigation.ModalStack.LastOrDefault() ?? page;
            while (true)
            {
                switch (page)
                {
                    case NavigationPage navigation when navigation.CurrentPage != null:
                        page = navigation.CurrentPage;
                        break;
                    case FlyoutPage flyout when flyout.Detail != null:
                        page = flyout.Detail;
                        break;
                    default:
                        return page;
                }
            }
        }

        private sealed class ShownToast : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
