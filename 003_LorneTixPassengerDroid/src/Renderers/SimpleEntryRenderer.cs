/*
 * Android renderer for SimpleEntry that gives the native text field a transparent background once
 * it has been created.
 */
using LorneTix.Passenger.Controls;
using Android.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

[assembly:ExportRenderer(typeof(SimpleEntry), typeof(LorneTix.Passenger.Droid.Renderers.SimpleEntryRenderer))]
namespace LorneTix.Passenger.Droid.Renderers
{
    public class SimpleEntryRenderer : EntryRenderer
    {
        public SimpleEntryRenderer(Context context) : base(context)
        {
        }
        
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e) {
            base.OnElementChanged(e);

            // SetBackgroundColor replaces the field's background drawable, including its default
            // underline, with a plain colour. The null check skips elements that have no native
            // control yet.
            if (Control != null) {
                Control.SetBackgroundColor(Color.Transparent);
            }
        }
    }
}
