/*
 * Registers a device token, polls for notifications after a given time, reads a booking's message
 * log and sends chat text.
 */
using Refit;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Rensaria.Services.Internals
{
    [Headers("Authorization: Bearer")]
    internal interface IMessagingApi
    {
        [Post("/api/Messaging/RegisterDeviceToken")]
        Task RegisterDeviceToken(RegisterDeviceTokenBindingModel model);

        /// <summary>
        /// appType, deviceTypeId and afterUtc have no placeholders, so Refit sends all three as
        /// query values.
        /// </summary>
        [Get("/api/Messaging/GetPendingNotifications")]
        Task<List<PendingNotificationViewModel>> GetPendingNotification(AppType appType, string deviceTypeId, DateTime afterUtc);

        [Get("/api/Messaging/GetMessagingLogFromBookingId")]
        Task<List<MessagingLogEntryViewModel>> GetMessagingLogFromBookingId(long bookingId);

        /// <summary>
        /// The same model goes to two routes, one under Client and one under TorrizoDriver, so the
        /// sender's role decides which method to call.
        /// </summary>
        [Post("/api/Client/SendTextMessage")]
        Task SendTextMessageAsClient(SendTextMessageBindingModel model);

        [Post("/api/TorrizoDriver/SendTextMessage")]
        Task SendTextMessageAsDriver(SendTextMessageBindingModel model);
    }
}
