/*
 * Closes the app by calling FinishAffinity on the supplied context. This finishes that activity
 * and the activities below it in its task that share its affinity. The cast requires the context
 * to be an Activity.
 */
using LorneTix.Passenger.Services;
using Android.App;
using Android.Content;

namespace LorneTix.Passenger.Droid.Services
{
    public class CloseAppService : ICloseAppService
    {
        private readonly ContextWrapper _ctx;
        
        public CloseAppService (ContextWrapper ctx) {
            _ctx = ctx;
        }
        public void CloseApp() {
            ((Activity)_ctx).FinishAffinity ();
        }
    }
}
