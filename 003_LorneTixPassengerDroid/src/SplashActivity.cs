/*
 * Launches MainActivity and passes along any extras from the intent that started this activity.
 */
using Android.App;
using Android.Content;
using Android.Support.V7.App;

namespace LorneTix.Passenger.Droid
{
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            var intent = new Intent(global::Android.App.Application.Context, typeof(MainActivity));
            if (Intent.Extras != null)
            {
                intent.PutExtras (Intent.Extras);
            }
            
            // SetFlags replaces any earlier flags. SingleTop reuses a MainActivity already at the
            // top of the task instead of creating another.
            intent.SetFlags (ActivityFlags.SingleTop);
            StartActivity (intent);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }
    }
}
