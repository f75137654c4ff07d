using System.Collections.Generic;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace LorneTix.Passenger.Views
{    
    public partial class OffersPage : ContentPage
    {      
        private sealed partial class OfferCellTemplate
        {
            /// <summary>
            /// Builds the full offer row in code: the picture with a status badge on top, then the
            /// two text lines, then the arrow, laid out left to right.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var offerImage = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 85.0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    CacheType = CacheType.Disk,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 132.0
                };
                offerImage.SetBinding(CachedImage.SourceProperty, "Offer.Image");

                var statusLabel = new Label
                {
                    FontFamily = (string)FindResource("Roboto-Medium"),
                    FontSize = 11,
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = (Color)FindResource("WhiteColor"),
                    VerticalOptions = LayoutOptions.Center
                };
                // The order status passes through the shared converter, so the badge text comes
                // from that converter, not from the raw value.
                statusLabel.SetBinding(Label.TextProperty, new Binding("OrderStatus", converter: (IValueConverter)FindResource("orderStatusConverter")));

                var statusFrame = new Frame
                {
                    Margin = new Thickness(5, 5, 0, 0),
                    Padding = new Thickness(0),
                    BackgroundColor = (Color)FindResource("BlackColor"),
                    HeightRequest = 21.0,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 86.0,
                    Content = statusLabel
                };

                var imageGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Children of a grid with no rows or columns share one cell, so the badge added
                // second is drawn over the picture at its top-left corner.
                imageGrid.Children.Add(offerImage);
                imageGrid.Children.Add(statusFrame);

                // The fixed 132 by 85 size matches the picture's own request, which keeps every
                // row's thumbnail the same size whatever the text length.
                var imageFrame = new Frame
                {
                    Padding = new Thickness(0),
                    CornerRadius = 3f,
                    HeightRequest = 85.0,
                    MinimumWidthRequest = 132.0,
                    WidthRequest = 132.0,
                    Content = imageGrid
                };

                var descriptionLabel = new Label
                {
                    FontFamily = (string)FindResource("Roboto-Bold"),
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = (Color)FindResource("BlackColor"),
                    VerticalTextAlignment = TextAlignment.Start
                };
                descriptionLabel.SetBinding(Label.TextProperty, "Offer.Description");

                var nameLabel = new Label
                {
                    Margin = new Thickness(0, 10, 0, 25),
                    FontFamily = (string)FindResource("Roboto-Regular"),
                    FontSize = 13,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.FromRgb(149, 149, 149),
                    VerticalTextAlignment = TextAlignment.Start
                };
                nameLabel.SetBinding(Label.TextProperty, "Offer.Name");

                var textLayout = new StackLayout
                {
                    Padding = new Thickness(23, 2, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical
                };
                textLayout.Children.Add(descriptionLabel);
                textLayout.Children.Add(nameLabel);

                var arrowImage = new Image
                {
                    Margin = new Thickness(35, 0, 11, 0),
                    HeightRequest = 12.0,
                    Source = "rightArrowBlack.png",
                    VerticalOptions = LayoutOptions.Center
                };

                var cellLayout = new StackLayout
                {
                    Margin = new Thickness(0, 11),
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                cellLayout.Children.Add(imageFrame);
                cellLayout.Children.Add(textLayout);
                cellLayout.Children.Add(arrowImage);

                // The row is handed back as a view cell, the form a list template expects.
                return new ViewCell { View = cellLayout };
            }

            private object FindResource(string key)
            {
                // Each parent is searched in order and the first one holding the key wins, so the
                // nearest scope overrides outer ones; a null list skips straight to the
                // application resources.
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // A parent may be either an element or a bare dictionary, so both checks
                        // are tried; an element without a resource dictionary is passed over.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                        if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryValue))
                            return dictionaryValue;
                    }
                }

                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                // A missing key throws instead of returning null, because every caller casts the
                // result straight to a string, colour or converter.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
