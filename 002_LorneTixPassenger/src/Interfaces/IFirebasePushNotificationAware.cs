/*
 * Declares asynchronous callbacks for the push notification plugin: a refreshed token, a received
 * notification and an opened notification. Each returns a Task so implementers can await their
 * work.
 */
using Plugin.FirebasePushNotification.Abstractions;
using System.Threading.Tasks;

namespace LorneTix.Passenger.Interfaces
{
    public interface IFirebasePushNotificationAware
    {
        Task OnTokenRefresh(string token);
        Task OnNotificationReceived(FirebasePushNotificationDataEventArgs args);
        Task OnNotificationOpened(FirebasePushNotificationResponseEventArgs args);

    }
}
