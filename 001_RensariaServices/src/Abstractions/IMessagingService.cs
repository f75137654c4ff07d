/*
 * Declares asynchronous messaging: reading a booking's message log, sending text as client or
 * driver, registering a device token and fetching pending notifications.
 */
using Rensaria.Services.Internals;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Rensaria.Services.Abstractions
{
    public interface IMessagingService
    {
        Task<List<MessagingLogEntryViewModel>> GetMessagingLogFromBookingId(long bookingId);

        Task SendTextMessageAsClient(long bookingId, string message);

        Task SendTextMessageAsDriver(long bookingId, string message);

        Task RegisterDeviceToken(RegisterDeviceTokenBindingModel model);

        /// <summary>
        /// DateTime is written out in full because the file imports no System namespace.
        /// </summary>
        Task<List<PendingNotificationViewModel>> GetPendingNotification(
            AppType appType, string deviceTypeId, System.DateTime afterUtc);
    }
}
