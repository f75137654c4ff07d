using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OffersPage : ContentPage
    {
        /// <summary>
        /// Builds one offer row: picture with badge, then description and name, then arrow.
        /// </summary>
        private object LoadDataTemplate()
        {
            var offerImage = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                HeightRequest = 85.0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 132.0
            };
            // Binding paths resolve against the row's item, so each item needs an Offer property.
            offerImage.SetBinding(CachedImage.SourceProperty, "Offer.Image");

            var stateLabel = new Label
            {
                FontFamily = (string)FindResource("Roboto-Medium"),
                FontSize = 11,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = (Color)FindResource("WhiteColor"),
                VerticalOptions = LayoutOptions.Center
            };
            // The path "." passes the whole row item to the converter, so the badge text can come
            // from any of its members.
            stateLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)FindResource("offerStateConverter")));

            var stateFrame = new Frame
            {
                Margin = new Thickness(5, 5, 0, 0),
                Padding = new Thickness(0),
                BackgroundColor = (Color)FindResource("BlackColor"),
                HeightRequest = 21.0,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 86.0,
                Content = stateLabel
            };

            var imageGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Both children share the grid's single cell, and later children draw on top. Adding
            // the image first keeps the badge visible over it.
            imageGrid.Children.Add(offerImage);
            imageGrid.Children.Add(stateFrame);

            // The minimum width equals the requested width, so the picture keeps its 132 width
            // when long text competes for row space.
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
                TextColor = new Color(0.5843137502670288, 0.5843137502670288, 0.5843137502670288, 1),
                VerticalTextAlignment = TextAlignment.Start
            };
            nameLabel.SetBinding(Label.TextProperty, "Offer.Name");

            var textStack = new StackLayout
            {
                Padding = new Thickness(23, 2, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            textStack.Children.Add(descriptionLabel);
            textStack.Children.Add(nameLabel);

            var arrowImage = new Image
            {
                Margin = new Thickness(35, 0, 11, 0),
                HeightRequest = 12.0,
                Source = ImageSource.FromFile("rightArrowBlack.png"),
                VerticalOptions = LayoutOptions.Center
            };

            var rowStack = new StackLayout
            {
                Margin = new Thickness(0, 11),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            rowStack.Children.Add(imageFrame);
            rowStack.Children.Add(textStack);
            rowStack.Children.Add(arrowImage);

            // Each call creates new views, so rows never share instances.
            return new ViewCell { View = rowStack };
        }

        /// <summary>
        /// Looks in the page's own resources first, then in the application's. A key found in
        /// neither makes the application dictionary's indexer throw, so every key used here must
        /// exist in one of them.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
