// Stand-in for Prism.Forms: Prism.Services IPageDialogService, alerts on the current page.
using System;
using System.Threading.Tasks;
using Prism.Common;
using Xamarin.Forms;

namespace Prism.Services
{
    /// <summary>
    /// Prism's IPageDialogService also has DisplayActionSheetAsync, which this stub leaves out.
    /// </summary>
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);

        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
    }

    internal class PageDialogService : IPageDialogService
    {
        public Task DisplayAlertAsync(string title, string message, string cancelButton)
        {
            return UiThread.Run(async () =>
            {
                await CurrentPage().DisplayAlert(title, message, cancelButton);
                return true;
            });
        }

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
        {
            return UiThread.Run(() => CurrentPage().DisplayAlert(title, message, acceptButton, cancelButton));
        }

        private static Page CurrentPage()
        {
            return PageUtilities.GetCurrentPage() ?? throw new InvalidOperationException("There is no page to show the alert on.");
        }
    }
}
