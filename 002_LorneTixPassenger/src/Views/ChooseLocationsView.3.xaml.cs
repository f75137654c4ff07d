using LorneTix.Passenger.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseLocationsView : Grid
    {
        public ChooseLocationsView()
        {
            InitializeComponent();
        }

        private DataTemplate CreateAddressWithDetailsTemplate()
        {
            // The factory runs once per cell, so each row gets its own button, labels and
            // separator rather than sharing instances.
            return new DataTemplate(() =>
            {
                var favoriteButton = CreateFavoriteButton();

                var headerLabel = new Label
                {
                    Style = FindStyle("AddressLinkHeaderStyle")
                };
                headerLabel.SetBinding(Label.TextProperty, "Header");

                var detailsLabel = new Label
                {
                    Style = FindStyle("AddressLinkDetailsStyle"),
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                detailsLabel.SetBinding(Label.TextProperty, "Details");

                var textStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(10, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                textStack.Children.Add(headerLabel);
                textStack.Children.Add(detailsLabel);
                // The separator is added last and ends the text column, so it sits under the
                // details text rather than across the favourite button.
                textStack.Children.Add(CreateSeparator());

                // Both row styles request a height of 40, the same as the favourite button.
                var rowStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HeightRequest = 40
                };
                rowStack.Children.Add(favoriteButton);
                rowStack.Children.Add(textStack);

                return new ViewCell { View = rowStack };
            });
        }

        /// <summary>
        /// Same layout as the details row without the details label; the header centres and expands
        /// to take the space the details would have used.
        /// </summary>
        private DataTemplate CreateAddressHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var favoriteButton = CreateFavoriteButton();

                var headerLabel = new Label
                {
                    Style = FindStyle("AddressLinkHeaderStyle"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                headerLabel.SetBinding(Label.TextProperty, "Header");

                var textStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(10, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                textStack.Children.Add(headerLabel);
                textStack.Children.Add(CreateSeparator());

                var rowStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HeightRequest = 40
                };
                rowStack.Children.Add(favoriteButton);
                rowStack.Children.Add(textStack);

                return new ViewCell { View = rowStack };
            });
        }

        private ImageButton CreateFavoriteButton()
        {
            var favoriteButton = new ImageButton
            {
                WidthRequest = 40,
                HeightRequest = 40,
                Padding = new Thickness(10),
                BackgroundColor = Color.Transparent
            };
            favoriteButton.SetBinding(ImageButton.SourceProperty, "ImageSource");
            // The command lives on the view's BindingContext, not on the row item, so the binding
            // is sourced from this view; the row item itself is passed as the parameter.
            favoriteButton.SetBinding(ImageButton.CommandProperty,
                new Binding("BindingContext.ToggleFavoriteAddressCommand", source: This));
            favoriteButton.SetBinding(ImageButton.CommandParameterProperty, ".");
            return favoriteButton;
        }

        /// <summary>
        /// A one-unit, full-width line placed at the bottom of its column.
        /// </summary>
        private static BoxView CreateSeparator()
        {
            return new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.FromRgb(238, 239, 239),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
        }

        /// <summary>
        /// Walks from this view up through its parents, then the application; the first dictionary
        /// holding the key wins, so a nearer definition hides an outer one. Returns null when no
        /// level has the key or the value is not a Style.
        /// </summary>
        private Style FindStyle(string key)
        {
            // Parents are only set once the view is in a tree, so a lookup made earlier reaches
            // only this view's own resources and the application's.
            for (Element element = this; element != null; element = element.Parent)
            {
                if (element is VisualElement visual && visual.Resources != null
                    && visual.Resources.TryGetValue(key, out var value))
                {
                    return value as Style;
                }
            }

            if (Application.Current?.Resources != null
                && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue as Style;
            }

            return null;
        }
    }
}
