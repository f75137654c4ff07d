using System;
using Xamarin.Forms;

namespace LorneTix.Passenger.Views {

    public partial class ChooseLocationsView : Grid {

        private sealed partial class dj {

            /// <summary>
            /// Each call builds new views, so rows never share a cell.
            /// </summary>
            internal object LoadDataTemplate() {
                ViewCell cell = new ViewCell();
                StackLayout layout = new StackLayout();
                layout.Orientation = StackOrientation.Vertical;

                Label w0 = new Label();
                w0.Text = "We are sorry, but an error has occured";
                w0.HorizontalOptions = LayoutOptions.Center;
                // The cast throws if the resource stored under this key is not a Color; the font
                // casts below likewise need strings.
                w0.TextColor = (Color)FindResource("BlackColor");
                w0.FontFamily = (string)FindResource("Roboto-Regular");
                w0.FontSize = 14;
                layout.Children.Add(w0);

                Label w1 = new Label();
                w1.Text = "please pull to refresh";
                w1.HorizontalOptions = LayoutOptions.Center;
                // Equal channels at full alpha give an opaque grey that does not follow shared
                // styles.
                w1.TextColor = new Color(0.6196078658103943D, 0.6196078658103943D, 0.6196078658103943D, 1D);
                w1.FontFamily = (string)FindResource("Roboto-Light");
                w1.FontSize = 12;
                layout.Children.Add(w1);

                cell.View = layout;
                return cell;
            }

            /// <summary>
            /// Searches parentValues in order, checking each entry's own resources, then
            /// application resources. The first match wins, so a nearer key shadows an app-level
            /// one. A missing key throws instead of returning null.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (object parent in parentValues) {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                            return value;
                        if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out object dictionaryValue))
                            return dictionaryValue;
                    }
                }
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return appValue;
                throw new InvalidOperationException($"StaticResource not found for key {key}");
            }
        }
    }
}
