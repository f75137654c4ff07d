using LorneTix.Passenger.Controls.TabView;
using LorneTix.Passenger.Converters;
using LorneTix.Passenger.Models;
using Prism.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseLocationsView : Grid
    {
        /// <summary>
        /// Kept as a field so the tab control's bindings and tabs are set after creation.
        /// </summary>
        private TabViewControl TabViewCtrl;

        public ChooseLocationsView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("HeaderTabTextFontSize", 12d);
            Resources.Add("HeaderTabTextFontAttributes", FontAttributes.Bold);
            Resources.Add("HeaderTabTextFontFamily", "Roboto-Bold");

            var listViewStyle = new Style(typeof(ListView))
            {
                BasedOn = (Style)GetResource("BaseListStyle")
            };
            listViewStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(34, 16, 34, 0) });
            listViewStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            listViewStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            listViewStyle.Setters.Add(new Setter { Property = ListView.RowHeightProperty, Value = 44 });
            listViewStyle.Setters.Add(new Setter { Property = ListView.SelectionModeProperty, Value = ListViewSelectionMode.None });
            listViewStyle.Setters.Add(new Setter { Property = ListView.SeparatorVisibilityProperty, Value = SeparatorVisibility.None });
            listViewStyle.Setters.Add(new Setter { Property = ListView.VerticalScrollBarVisibilityProperty, Value = ScrollBarVisibility.Never });
            Resources.Add("AddressLinkListViewStyle", listViewStyle);

            var headerStyle = new Style(typeof(Label));
            headerStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#ff000000") });
            headerStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 14d });
            headerStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = GetResource("Roboto-Regular") });
            headerStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.TailTruncation });
            headerStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            Resources.Add("AddressLinkHeaderStyle", headerStyle);

            var detailsStyle = new Style(typeof(Label));
            detailsStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#ff9e9e9e") });
            detailsStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 12d });
            detailsStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = GetResource("Roboto-Light") });
            detailsStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.TailTruncation });
            detailsStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            detailsStyle.Setters.Add(new Setter
            {
                Property = VisualElement.MinimumHeightRequestProperty,
                Value = Device.RuntimePlatform == Device.iOS ? 15d : 16d
            });
            Resources.Add("AddressLinkDetailsStyle", detailsStyle);

            var locationTemplate = new DataTemplate(LoadLocationTemplate);
            Resources.Add("LocationTemplate", locationTemplate);
            var poiTemplate = new DataTemplate(LoadPoiTemplate);
            Resources.Add("POITemplate", poiTemplate);
            var emptyListTemplate = new DataTemplate(LoadEmptyListTemplate);
            Resources.Add("EmptyListTemplate", emptyListTemplate);
            var errorListTemplate = new DataTemplate(LoadErrorListTemplate);
            Resources.Add("ErrorListTemplate", errorListTemplate);

            Resources.Add("CurrencyConverter", new CurrencyConverter());
            Resources.Add("MainPageStateToBooleanConverter", new MainPageStateToBooleanConverter());

            var poiTemplateSelector = new EmptyItemTemplateSelector
            {
                EmptyItem = AddressLink.Empty,
                ErrorItem = AddressLink.Error,
                ItemTemplate = poiTemplate,
                EmptyTemplate = emptyListTemplate,
                ErrorTemplate = errorListTemplate
            };
            Resources.Add("POITemplateSelector", poiTemplateSelector);

            var emptyItemTemplateSelector = new EmptyItemTemplateSelector
            {
                EmptyItem = AddressLink.Empty,
                ErrorItem = AddressLink.Error,
                ItemTemplate = locationTemplate,
                EmptyTemplate = emptyListTemplate,
                ErrorTemplate = errorListTemplate
            };
            Resources.Add("EmptyItemTemplateSelector", emptyItemTemplateSelector);

            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            Padding = new Thickness(0);
            Margin = new Thickness(0);
            RowSpacing = 0;
            ColumnSpacing = 0;

            var predictionsList = new ListView
            {
                ItemTemplate = locationTemplate,
                BackgroundColor = (Color)GetResource("WhiteColor"),
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            predictionsList.SetBinding(ListView.ItemsSourceProperty, "Predictions");
            predictionsList.SetBinding(ListView.IsRefreshingProperty, "IsPredictionsBusy");
            predictionsList.Behaviors.Add(CreateItemTappedBehavior("LocationTappedCommand", "Item"));
            Children.Add(predictionsList);

            TabViewCtrl = new TabViewControl
            {
                HeaderBackgroundColor = Color.Transparent,
                HeaderTabTextFontFamily = (string)GetResource("Roboto-Bold"),
                HeaderTabTextFontSize = 12d,
                HeaderTabTextColor = (Color)GetResource("BlackColor"),
                HeaderSelectionUnderlineColor = (Color)GetResource("WhiteColor"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)GetResource("WhiteColor")
            };
            TabViewCtrl.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsPredictionsVisible", converter: (IValueConverter)GetResource("NotConverter")));
            TabViewCtrl.SetBinding(TabViewControl.SelectedTabIndexProperty, "SelectedTabIndex");
            TabViewCtrl.Behaviors.Add(CreateItemTappedBehavior("QuickLinksTappedCommand", null));

            TabViewCtrl.ItemSource.Add(CreateTabItem("RECENT", "recent_tab.png", "recent_tab_inactive.png",
                "RecentLocations", emptyItemTemplateSelector));
            TabViewCtrl.ItemSource.Add(CreateTabItem("FAVORITES", "favorite_tab.png", "favorite_tab_inactive.png",
                "FavoriteLocations", emptyItemTemplateSelector));
            TabViewCtrl.ItemSource.Add(CreateTabItem("POI", "locations_tab.png", "locations_tab_inactive.png",
                "PointsOfInterest", poiTemplateSelector));

            Children.Add(TabViewCtrl);
        }

        private TabItem CreateTabItem(string headerText, string icon, string inactiveIcon, string itemsSourcePath, DataTemplate itemTemplate)
        {
            var tabItem = new TabItem();
            tabItem.SetValue(TabItem.HeaderTextProperty, headerText);
            tabItem.SetValue(TabItem.HeaderIconProperty, ImageSource.FromFile(icon));
            tabItem.SetValue(TabItem.HeaderInactiveIconProperty, ImageSource.FromFile(inactiveIcon));
            tabItem.HeaderIconSize = 20d;
            // These casts only succeed because InitializeComponent stored the values as double,
            // string and FontAttributes; changing a stored type breaks every tab.
            tabItem.HeaderTabTextFontSize = (double)Resources["HeaderTabTextFontSize"];
            tabItem.HeaderTabTextFontFamily = (string)Resources["HeaderTabTextFontFamily"];
            tabItem.HeaderTabTextFontAttributes = (FontAttributes)Resources["HeaderTabTextFontAttributes"];

            var listView = new ListView
            {
                ItemTemplate = itemTemplate,
                HasUnevenRows = true,
                BackgroundColor = (Color)GetResource("WhiteColor"),
                Style = (Style)Resources["AddressLinkListViewStyle"]
            };
            // The path is resolved against the inherited binding context, so each tab list binds
            // directly to a view-model collection.
            listView.SetBinding(ListView.ItemsSourceProperty, itemsSourcePath);
            listView.Behaviors.Add(CreateItemTappedBehavior("LocationTappedCommand", "Item"));

            tabItem.SetValue(TabItem.ContentProperty, listView);
            return tabItem;
        }

        private static EventToCommandBehavior CreateItemTappedBehavior(string commandPath, string eventArgsParameterPath)
        {
            var behavior = new EventToCommandBehavior
            {
                EventName = "ItemTapped"
            };
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
            // A null path leaves EventArgsParameterPath unset, so the tab control passes its event
            // args unchanged, unlike the list views, which pass only the tapped item.
            if (eventArgsParameterPath != null)
            {
                behavior.EventArgsParameterPath = eventArgsParameterPath;
            }
            return behavior;
        }

        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            // Lookup falls back to application-wide resources only when this view's dictionary
            // lacks the key; a key missing from both throws from the indexer.
            return Application.Current.Resources[key];
        }
    }
}
