namespace LorneTix.Passenger.Views
{
    using System.Collections.Generic;
    using System.Linq;
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Internals;
    
    
    public partial class OffersPage : global::Xamarin.Forms.ContentPage {

        private sealed partial class ee {

            internal object LoadDataTemplate() {
                global::Xamarin.Forms.Label errorLabel = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.Label hintLabel = new global::Xamarin.Forms.Label();
                global::Xamarin.Forms.StackLayout stack = new global::Xamarin.Forms.StackLayout();
                global::Xamarin.Forms.ViewCell cell = new global::Xamarin.Forms.ViewCell();
                // The cell gets its own name scope so that each templated instance is kept apart
                // from the others.
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(cell, new global::Xamarin.Forms.Internals.NameScope());
                stack.Orientation = global::Xamarin.Forms.StackOrientation.Vertical;
                // Lookup runs from the label outward through the stack and the cell, so a resource
                // defined closer to the label overrides the application one.
                errorLabel.FontFamily = (string)FindResource("Roboto-Regular", errorLabel, stack, cell);
                errorLabel.FontSize = 14;
                errorLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                errorLabel.Text = "We are sorry, but an error has occured";
                errorLabel.TextColor = (global::Xamarin.Forms.Color)FindResource("BlackColor", errorLabel, stack, cell);
                stack.Children.Add(((global::Xamarin.Forms.View)(errorLabel)));
                hintLabel.FontFamily = (string)FindResource("Roboto-Light", hintLabel, stack, cell);
                hintLabel.FontSize = 12;
                hintLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                hintLabel.Text = "please pull to refresh";
                // Equal red, green and blue values give a grey, and an alpha of 1 makes it fully
                // opaque.
                hintLabel.TextColor = new global::Xamarin.Forms.Color(0.6196078658103943, 0.6196078658103943, 0.6196078658103943, 1);
                stack.Children.Add(((global::Xamarin.Forms.View)(hintLabel)));
                // The stack becomes the cell's view only after both labels are added.
                cell.View = ((global::Xamarin.Forms.View)(stack));
                return cell;
            }

            private object FindResource(string key, params object[] elements) {
                // Elements passed in are searched first, in the order given, then parentValues
                // when it is set, so the nearest definition of a key wins.
                IEnumerable<object> candidates = parentValues == null ? elements : elements.Concat(parentValues);
                foreach (object element in candidates) {
                    if (element is VisualElement visualElement && visualElement.Resources != null && visualElement.Resources.TryGetValue(key, out object value)) {
                        return value;
                    }
                    if (element is Application application && application.Resources != null && application.Resources.TryGetValue(key, out object applicationValue)) {
                        return applicationValue;
                    }
                }
                // Application.Current is the last fallback, checked only after every candidate
                // misses.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object currentValue)) {
                    return currentValue;
                }
                // A missing key fails the whole template build rather than leaving a default
                // value, so every key used above must exist somewhere on this path.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
