/*
 * Android renderer for ExtendedButton that copies the Forms element's text and background colours
 * onto the native button. It does so once the native control exists and again each time the
 * IsEnabled property changes, always reading the element's current colours.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using LorneTix.Passenger.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly:ExportRenderer(typeof(ExtendedButton), typeof(LorneTix.Passenger.Droid.Renderers.ExtendedButtonRenderer))]
namespace LorneTix.Passenger.Droid.Renderers
{
    public class ExtendedButtonRenderer : ButtonRenderer
    {
        public ExtendedButtonRenderer(Context context) : base(context)
        {
        }
        
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            // Control is null until a native button has been created, and SetColors dereferences
            // it, so colours are applied only once it exists.
            if (Control != null)
            {
                SetColors();
            }
        }
        
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(sender, args);

            // Property names arrive as strings, so this must match the bindable property name
            // exactly; changes to other properties do not reapply the colours.
            if (args.PropertyName == "IsEnabled")
            {
                SetColors();
            }
        }
        /// <summary>
        /// ToAndroid converts each Forms Color to an Android Color before it is set on the native
        /// view.
        /// </summary>
        private void SetColors()
        {
            Control.SetTextColor(Element.TextColor.ToAndroid());
            Control.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
        }
    }
}
