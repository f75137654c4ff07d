using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views/MainPage/ChooseLocationsView.xaml")]
    public partial class ChooseLocationsView : Grid
    {
        // Cell shown when a list has nothing to display.
        private static DataTemplate CreateNoDataTemplate()
        {
            // The lambda runs once per created cell, so each cell gets its own labels instead of
            // sharing one view.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical
                };

                var noDataLabel = new Label
                {
                    Text = "No available data",
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = 14
                };
                // Dynamic resources follow later changes to the keyed value, so the theme can
                // restyle this label.
                noDataLabel.SetDynamicResource(Label.TextColorProperty, "BlackColor");
                noDataLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
                layout.Children.Add(noDataLabel);

                // The grey is fixed, so this label won't follow a color-resource change.
                var refreshHintLabel = new Label
                {
                    Text = "please pull to refresh",
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Color.FromHex("#9E9E9E"),
                    FontSize = 12
                };
                refreshHintLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Light");
                layout.Children.Add(refreshHintLabel);

                return new ViewCell
                {
                    View = layout
                };
            });
        }
    }
}
