/*
 * Restyles the native Android date field for every ExtendedDatePicker, registered through the
 * ExportRenderer attribute. UpdateLineColor runs once when the renderer gets its element, and
 * again whenever the validity flag, the changes flag or the date changes. Until HasChanges is true
 * it shows the placeholder in light gray, and after that the date in black. It then either clears
 * the background or tints the underline with IsValidBorderColor.
 */
using System;
using LorneTix.Passenger.Controls;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using LorneTix.Passenger.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtendedDatePicker), typeof(ExtendedDatePickerRenderer))]
namespace LorneTix.Passenger.Droid.Renderers
{
    public class ExtendedDatePickerRenderer : DatePickerRenderer
    {
        public ExtendedDatePickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.DatePicker> e)
        {
            base.OnElementChanged(e);

            // The native control or the new element can be absent, for example when the element is
            // being detached, so styling is skipped.
            if (Control == null || e.NewElement == null)
            {
                return;
            }

            UpdateLineColor();
        }

        protected override void OnElementPropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control == null)
            {
                return;
            }

            // Only these three properties affect the text or the line colour. The call runs after
            // the base handler, so text written here replaces what the base set.
            if (e.PropertyName == ExtendedDatePicker.IsValidProperty.PropertyName
                || e.PropertyName == ExtendedDatePicker.HasChangesProperty.PropertyName
                || e.PropertyName == Xamarin.Forms.DatePicker.DateProperty.PropertyName)
            {
                UpdateLineColor();
            }
        }

        private void UpdateLineColor()
        {
            try
            {
                var extendedDatePicker = (ExtendedDatePicker)Element;
                // An untouched picker shows Placeholder even though Date always holds a value, so
                // the date appears only once HasChanges is set.
                if (!extendedDatePicker.HasChanges)
                {
                    Control.SetTextColor(Xamarin.Forms.Color.LightGray.ToAndroid());
                    Control.Text = extendedDatePicker.Placeholder;
                }
                else
                {
                    Control.SetTextColor(Xamarin.Forms.Color.Black.ToAndroid());
                    // The short date format follows the current thread culture.
                    Control.Text = extendedDatePicker.Date.ToShortDateString();
                }

                if (Control != null)
                {
                    // A full border swaps in a transparent drawable, which removes the underline.
                    // Otherwise the existing background is tinted with SrcAtop, which recolours
                    // only its painted pixels.
                    if (extendedDatePicker.HasFullBorder)
                    {
                        Control.Background = new ColorDrawable(Android.Graphics.Color.Transparent);
                    }
                    else
                    {
                        Control.Background.SetColorFilter(extendedDatePicker.IsValidBorderColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
