using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OffersPage : ContentPage
    {
        public OffersPage()
        {
            // The named lists below are fields set up here, so assigning EmptyView before this
            // call would hit null references.
            InitializeComponent();

            // An EmptyView is shown only while the list's ItemsSource has no items. This one is a
            // single-label stack.
            lstSuggested.EmptyView = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new Label
                    {
                        // The resource lookups throw KeyNotFoundException if the key is missing,
                        // and the casts throw if the value is the wrong type, so the page fails to
                        // construct.
                        FontFamily = (string)Application.Current.Resources["Roboto-Regular"],
                        FontSize = 14,
                        HorizontalOptions = LayoutOptions.Center,
                        Text = "There are no available offers in your area.",
                        TextColor = (Color)Application.Current.Resources["BlackColor"],
                    },
                }
            };

            // Plain label with no refresh hint, unlike lstAvailable below.
            lstFlexible.EmptyView = new Label
            {
                FontFamily = (string)Application.Current.Resources["Roboto-Regular"],
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                Text = "No available data.",
                TextColor = (Color)Application.Current.Resources["BlackColor"],
            };

            // Two lines: the no-data message, then a smaller light grey pull-to-refresh hint.
            lstAvailable.EmptyView = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children =
                {
                    new Label
                    {
                        FontFamily = (string)Application.Current.Resources["Roboto-Regular"],
                        FontSize = 14,
                        HorizontalOptions = LayoutOptions.Center,
                        Text = "No available data.",
                        TextColor = (Color)Application.Current.Resources["BlackColor"],
                    },

                    new Label
                    {
                        FontFamily = (string)Application.Current.Resources["Roboto-Light"],
                        FontSize = 12,
                        HorizontalOptions = LayoutOptions.Center,
                        Text = "please pull to refresh",
                        TextColor = Color.FromRgb(158,158,158)
                    },
                }
            };
        }


    }
}
