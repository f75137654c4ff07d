/*
 * Hides the soft keyboard for the activity behind the supplied context and clears focus from its
 * window.
 */
using LorneTix.Passenger.Interfaces;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views.InputMethods;

namespace LorneTix.Passenger.Droid.Services
{
    public class KeyboardHelper : IKeyboardHelper
    {
        private readonly ContextWrapper _ctx;
        
        public KeyboardHelper (ContextWrapper ctx) {
            _ctx = ctx;
        }
        public void HideKeyboard () {
            var inputMethodManager = _ctx.GetSystemService (Context.InputMethodService) as InputMethodManager;
            // Does nothing when the input method service is unavailable or the context is not an
            // Activity.
            if (inputMethodManager != null && _ctx is Activity activity) {
                // The token is null when no view has focus, and the hide call is still made with
                // it.
                var token = activity.CurrentFocus?.WindowToken;
                inputMethodManager.HideSoftInputFromWindow (token, HideSoftInputFlags.None);
                activity.Window.DecorView.ClearFocus ();
            }
        }
    }
}
