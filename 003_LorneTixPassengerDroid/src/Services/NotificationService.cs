/*
 * Clears this app's notifications and resets the Firebase instance token, keeping the current
 * token in shared preferences.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorneTix.Passenger.Interfaces;
using LorneTix.Passenger.Services;
using Android.App;
using Android.Content;
using Android.OS;
using Firebase.Iid;

namespace LorneTix.Passenger.Droid.Services
{
    public class NotificationService : INotificationService, INotificationServiceHelper
    {
        public void Cancel (IDictionary<string, object> args)
        {
            var notificationManager = Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;
            notificationManager?.CancelAll();
        }

        public Task ResetToken()
        {
            // Runs on a background thread because DeleteInstanceId performs a blocking call.
            return Task.Run(() =>
            {
                FirebaseInstanceId.Instance.DeleteInstanceId();
                // Storing an empty token first means the old token is not left behind. If no new
                // token is available, the stored value simply stays empty.
                SaveToken(string.Empty);
                
                var newToken = FirebaseInstanceId.Instance.Token;
                if (string.IsNullOrEmpty(newToken)) return;
                
                SaveToken(newToken);
            });
        }
        
        private void SaveToken(string token)
        {
            var prefs = Application.Context.GetSharedPreferences("Plugin.FirebasePushNotification", FileCreationMode.Private);
            var editor = prefs.Edit();
            editor.PutString("FirebaseTokenKey", token);
            // Commit writes the preference synchronously before returning.
            editor.Commit();
        }
    }
}
