/*
 * Adjusts the keyboard and the background of the native text field for each ExtendedEntry. On
 * attach it applies the numbers-only input type if requested, then the border styling. Later, only
 * changes to validity, HasChanges or Text restyle the border, and the keyboard is not reapplied.
 * Unlike the date picker renderer, it never writes the text or the text colour.
 */
using System;
using LorneTix.Passenger.Controls;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using LorneTix.Passenger.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtendedEntry), typeof(ExtendedEntryRenderer))]
namespace LorneTix.Passenger.Droid.Renderers
{
    public class ExtendedEntryRenderer : EntryRenderer
    {
        public ExtendedEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control == null || e.NewElement == null)
            {
                return;
            }

            UpdateKeyboard();
            UpdateLineColor();
        }

        private void UpdateKeyboard()
        {
            var extendedEntry = (ExtendedEntry)Element;
            // Both conditions must hold. A numeric keyboard alone keeps the base renderer's input
            // type, while NumbersOnlyKeyboard narrows it to ClassNumber without decimal or sign
            // flags, so only digits can be typed.
            if (Element.Keyboard == Keyboard.Numeric && extendedEntry.NumbersOnlyKeyboard)
            {
                Control.InputType = InputTypes.ClassNumber;
            }
        }

        protected override void OnElementPropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control == null)
            {
                return;
            }

            // Keyboard and NumbersOnlyKeyboard are not in this list, so changing them after attach
            // leaves the input type as first set.
            if (e.PropertyName == ExtendedEntry.IsValidProperty.PropertyName
                || e.PropertyName == ExtendedEntry.HasChangesProperty.PropertyName
                || e.PropertyName == Entry.TextProperty.PropertyName)
            {
                UpdateLineColor();
            }
        }

        private void UpdateLineColor()
        {
            try
            {
                var extendedEntry = (ExtendedEntry)Element;

                // The transparent drawable removes the underline entirely. The tint keeps the
                // underline and recolours it to match the validity colour.
                if (extendedEntry.HasFullBorder)
                {
                    Control.Background = new ColorDrawable(Android.Graphics.Color.Transparent);
                }
                else
                {
                    Control.Background.SetColorFilter(extendedEntry.IsValidBorderColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
