/*
 * Restyles only the background of the native picker field for each ExtendedPicker, leaving the
 * item text to the base PickerRenderer. Styling runs on attach and whenever validity, HasChanges,
 * SelectedIndex or SelectedItem changes. Both selection properties are watched, so a restyle
 * follows whichever of them is raised. With HasFullBorder the underline is removed. Otherwise it
 * is tinted with IsValidBorderColor.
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

[assembly: ExportRenderer(typeof(ExtendedPicker), typeof(ExtendedPickerRenderer))]
namespace LorneTix.Passenger.Droid.Renderers
{
    public class ExtendedPickerRenderer : PickerRenderer
    {
        public ExtendedPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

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

            // Any one of these four properties triggers a restyle. Other picker properties leave
            // the background as it is.
            if (e.PropertyName == ExtendedPicker.IsValidProperty.PropertyName
                || e.PropertyName == ExtendedPicker.HasChangesProperty.PropertyName
                || e.PropertyName == Picker.SelectedIndexProperty.PropertyName
                || e.PropertyName == Picker.SelectedItemProperty.PropertyName)
            {
                UpdateLineColor();
            }
        }

        private void UpdateLineColor()
        {
            try
            {
                if (Control != null)
                {
                    // Element is cast again in each branch. If it is not an ExtendedPicker, the
                    // cast throws and the catch below handles it.
                    if (((ExtendedPicker)Element).HasFullBorder)
                    {
                        Control.Background = new ColorDrawable(Android.Graphics.Color.Transparent);
                    }
                    else
                    {
                        // SrcAtop tints only the pixels the existing background already draws, so
                        // the line keeps its shape and only changes colour.
                        Control.Background.SetColorFilter(((ExtendedPicker)Element).IsValidBorderColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception message is printed and not rethrown, so property updates continue
                // with the background unchanged.
                Console.WriteLine(ex.Message);
            }
        }
    }
}
