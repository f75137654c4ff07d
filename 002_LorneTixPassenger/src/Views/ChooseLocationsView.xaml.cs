/*
 * Builds a location picker entirely in code. The layout is a Grid with a list of address
 * predictions and, in the same cell and drawn over it, a three-tab control with recent, favourite
 * and point-of-interest lists. The tab control's visibility is bound to IsPredictionsVisible
 * through the application's NotConverter. InitializeComponent first fills this view's own
 * ResourceDictionary with styles, templates and converters, then builds controls that read those
 * entries back, so every entry must be added before the code that reads it. Lists bind their items
 * and commands by path against the view's binding context, and row taps raise
 * LocationTappedCommand with the tapped item.
 */
using System;
using LorneTix.Passenger.Controls.TabView;
using LorneTix.Passenger.Converters;
using LorneTix.Passenger.Models;
using Prism.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class ChooseLocationsView : Grid
    {
        /// <summary>
        /// Assigned in InitializeComponent, so it is set once the constructor returns; SetTabIndex
        /// relies on that.
        /// </summary>
        private TabViewControl TabViewCtrl;

        public ChooseLocationsView()
        {
            // The whole tree, resources included, is built by the InitializeComponent defined
            // below.
            InitializeComponent();
        }

        public void SetTabIndex( int position )
        {
            // Moves the tab control directly; SelectedTabIndex on the binding context is bound to
            // the same control.
            TabViewCtrl.SetPosition( position, false );
        }

        /// <summary>
        /// The order matters: CreateTabItem reads the three header entries and
        /// AddressLinkListViewStyle from Resources by indexer, and the templates look up their
        /// styles when cells are created. Keys not added locally, such as BaseListStyle, WhiteColor
        /// and NotConverter, come from the application's resources.
        /// </summary>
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

            Resources.Add("AddressLinkHeaderStyle", CreateAddressLinkStyle("#ff000000", 14d, "Roboto-Regular"));

            var detailsStyle = CreateAddressLinkStyle("#ff9e9e9e", 12d, "Roboto-Light");
            detailsStyle.Setters.Add(new Setter
            {
                Property = VisualElement.MinimumHeightRequestProperty,
                Value = Device.RuntimePlatform == Device.iOS ? 15d : 16d
            });
            Resources.Add("AddressLinkDetailsStyle", detailsStyle);

            var locationTemplate = CreateAddressWithDetailsTemplate();
            Resources.Add("LocationTemplate", locationTemplate);
            var poiTemplate = CreateAddressHeaderTemplate();
            Resources.Add("POITemplate", poiTemplate);
            var emptyListTemplate = CreateNoDataTemplate();
            Resources.Add("EmptyListTemplate", emptyListTemplate);
            var errorListTemplate = new DataTemplate(new ErrorListTemplateLoader { parentValues = new object[] { this } }.LoadDataTemplate);
            Resources.Add("ErrorListTemplate", errorListTemplate);

            Resources.Add("CurrencyConverter", new CurrencyConverter());
            Resources.Add("MainPageStateToBooleanConverter", new MainPageStateToBooleanConverter());

            // The empty and error rows of a list get their own templates; the others get
            // itemTemplate.
            EmptyItemTemplateSelector CreateTemplateSelector(DataTemplate itemTemplate) => new EmptyItemTemplateSelector
            {
                EmptyItem = AddressLink.Empty,
                ErrorItem = AddressLink.Error,
                ItemTemplate = itemTemplate,
                EmptyTemplate = emptyListTemplate,
                ErrorTemplate = errorListTemplate
            };

            var poiTemplateSelector = CreateTemplateSelector(poiTemplate);
            Resources.Add("POITemplateSelector", poiTemplateSelector);

            var emptyItemTemplateSelector = CreateTemplateSelector(locationTemplate);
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

        /// <summary>
        /// A style for the labels of the address rows: one truncated line filling the row's width.
        /// </summary>
        private Style CreateAddressLinkStyle(string textColor, double fontSize, string fontFamilyKey)
        {
            // A new Style per call lets a caller add setters to its own copy, as the details style
            // does with its minimum height of 15 on iOS and 16 elsewhere.
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex(textColor) });
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = fontSize });
            // The font key is resolved once, here, through GetResource; "Roboto-Regular" and
            // "Roboto-Light" are not in this view's dictionary, so they come from the application.
            style.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = GetResource(fontFamilyKey) });
            style.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.TailTruncation });
            style.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            return style;
        }

        /// <summary>
        /// Builds one tab whose content is a list bound to itemsSourcePath, such as
        /// "RecentLocations". Its header fonts are copied from this view's dictionary at call time.
        /// </summary>
        private TabItem CreateTabItem(string headerText, string icon, string inactiveIcon, string itemsSourcePath, DataTemplate itemTemplate)
        {
            var tabItem = new TabItem();
            tabItem.SetValue(TabItem.HeaderTextProperty, headerText);
            tabItem.SetValue(TabItem.HeaderIconProperty, ImageSource.FromFile(icon));
            tabItem.SetValue(TabItem.HeaderInactiveIconProperty, ImageSource.FromFile(inactiveIcon));
            tabItem.HeaderIconSize = 20d;
            tabItem.HeaderTabTextFontSize = (double)Resources["HeaderTabTextFontSize"];
            tabItem.HeaderTabTextFontFamily = (string)Resources["HeaderTabTextFontFamily"];
            tabItem.HeaderTabTextFontAttributes = (FontAttributes)Resources["HeaderTabTextFontAttributes"];

            // Values set here take precedence over the same properties in the style; with
            // HasUnevenRows true, each row takes its cell's own height.
            var listView = new ListView
            {
                ItemTemplate = itemTemplate,
                HasUnevenRows = true,
                BackgroundColor = (Color)GetResource("WhiteColor"),
                Style = (Style)Resources["AddressLinkListViewStyle"]
            };
            listView.SetBinding(ListView.ItemsSourceProperty, itemsSourcePath);
            // Passing "Item" sends the tapped item, not the event args, as the command parameter.
            listView.Behaviors.Add(CreateItemTappedBehavior("LocationTappedCommand", "Item"));

            tabItem.SetValue(TabItem.ContentProperty, listView);
            return tabItem;
        }

        /// <summary>
        /// Wraps ListView.ItemTapped in a behaviour whose command is bound by path against the
        /// inherited binding context.
        /// </summary>
        private static EventToCommandBehavior CreateItemTappedBehavior(string commandPath, string eventArgsParameterPath)
        {
            var behavior = new EventToCommandBehavior
            {
                EventName = "ItemTapped"
            };
            behavior.SetBinding(EventToCommandBehavior.CommandProperty, commandPath);
            // A null path, as used for QuickLinksTappedCommand on the tab control, leaves the
            // parameter path at its default.
            if (eventArgsParameterPath != null)
            {
                behavior.EventArgsParameterPath = eventArgsParameterPath;
            }
            return behavior;
        }

        private object GetResource(string key)
        {
            // Looks in this view's dictionary first, then falls back to the application's
            // dictionary through its indexer.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        private DataTemplate CreateAddressWithDetailsTemplate()
        {
            // The factory runs once for each cell created, so each row gets its own labels, and
            // FindStyle runs at that time rather than at construction.
            return new DataTemplate(() =>
            {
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

                // The text column is vertically centred, and the details label stretches below the
                // header.
                return CreateAddressRow(LayoutOptions.Center, headerLabel, detailsLabel);
            });
        }

        private DataTemplate CreateAddressHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerLabel = new Label
                {
                    Style = FindStyle("AddressLinkHeaderStyle"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                headerLabel.SetBinding(Label.TextProperty, "Header");

                // With one header label, the column fills the row, and the label's CenterAndExpand
                // centres it vertically instead.
                return CreateAddressRow(LayoutOptions.FillAndExpand, headerLabel);
            });
        }

        /// <summary>
        /// A row of 40 units, the favourite button's height: the favourite button, then
        /// <paramref name="labels"/> in a column placed by <paramref name="textVerticalOptions"/>.
        /// </summary>
        private ViewCell CreateAddressRow(LayoutOptions textVerticalOptions, params Label[] labels)
        {
            // The button is added first, so it sits at the left, with the text column to its
            // right.
            var favoriteButton = CreateFavoriteButton();

            var textStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = textVerticalOptions
            };
            foreach (var label in labels)
            {
                textStack.Children.Add(label);
            }
            // The separator is added last and ends the text column, so it sits under the text
            // rather than across the favourite button.
            textStack.Children.Add(CreateSeparator());

            // The height of 40 matches the button's size, fixing every address row at 40 units.
            var rowStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 40
            };
            rowStack.Children.Add(favoriteButton);
            rowStack.Children.Add(textStack);

            return new ViewCell { View = rowStack };
        }

        private ImageButton CreateFavoriteButton()
        {
            // A padding of 10 on each side leaves 40 − 2 × 10 = 20 units for the image.
            var favoriteButton = new ImageButton
            {
                WidthRequest = 40,
                HeightRequest = 40,
                Padding = new Thickness(10),
                BackgroundColor = Color.Transparent
            };
            favoriteButton.SetBinding(ImageButton.SourceProperty, "ImageSource");
            // Using this view as the binding source resolves the command on the view's
            // BindingContext rather than on the row's item, while "." passes the row's item itself
            // as the parameter.
            favoriteButton.SetBinding(ImageButton.CommandProperty,
                new Binding("BindingContext.ToggleFavoriteAddressCommand", source: this));
            favoriteButton.SetBinding(ImageButton.CommandParameterProperty, ".");
            return favoriteButton;
        }

        private static BoxView CreateSeparator()
        {
            // A 1-unit line pinned to the bottom of the text column.
            return new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.FromRgb(238, 239, 239),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
        }

        private Style FindStyle(string key)
        {
            // Walks up from this view; the AddressLink styles are found in this view's own
            // dictionary on the first pass, so parents only matter for other keys.
            for (Element element = this; element != null; element = element.Parent)
            {
                if (element is VisualElement visual && visual.Resources != null
                    && visual.Resources.TryGetValue(key, out var value))
                {
                    // as Style yields null if the key holds another type, and a null result leaves
                    // the label with no explicit style.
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

        // Cell shown when a list has nothing to display.
        private static DataTemplate CreateNoDataTemplate()
        {
            // The label colour and fonts are dynamic resources resolved through the cell's element
            // tree and the application, not looked up when the cell is built.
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
                noDataLabel.SetDynamicResource(Label.TextColorProperty, "BlackColor");
                noDataLabel.SetDynamicResource(Label.FontFamilyProperty, "Roboto-Regular");
                layout.Children.Add(noDataLabel);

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

        private sealed partial class ErrorListTemplateLoader {
            /// <summary>
            /// Receives { this } from InitializeComponent; entries are searched in order as
            /// elements or dictionaries.
            /// </summary>
            internal object[] parentValues;


            /// <summary>
            /// Used as the DataTemplate factory, so it runs for each error cell created and
            /// resolves its resources each time.
            /// </summary>
            internal object LoadDataTemplate() {
                ViewCell cell = new ViewCell();
                StackLayout layout = new StackLayout();
                layout.Orientation = StackOrientation.Vertical;

                Label errorLabel = new Label();
                errorLabel.Text = "We are sorry, but an error has occured";
                errorLabel.HorizontalOptions = LayoutOptions.Center;
                errorLabel.TextColor = (Color)FindResource("BlackColor");
                errorLabel.FontFamily = (string)FindResource("Roboto-Regular");
                errorLabel.FontSize = 14;
                layout.Children.Add(errorLabel);

                Label refreshHintLabel = new Label();
                refreshHintLabel.Text = "please pull to refresh";
                refreshHintLabel.HorizontalOptions = LayoutOptions.Center;
                refreshHintLabel.TextColor = new Color(0.6196078658103943D, 0.6196078658103943D, 0.6196078658103943D, 1D);
                refreshHintLabel.FontFamily = (string)FindResource("Roboto-Light");
                refreshHintLabel.FontSize = 12;
                layout.Children.Add(refreshHintLabel);

                cell.View = layout;
                return cell;
            }

            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (object parent in parentValues) {
                        // The first match wins: a VisualElement's own Resources, or an entry that
                        // is itself a ResourceDictionary.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                            return value;
                        if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out object dictionaryValue))
                            return dictionaryValue;
                    }
                }
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return appValue;
                // Unlike the empty-list template's dynamic resources, a key missing here fails
                // cell creation with an exception.
                throw new InvalidOperationException($"StaticResource not found for key {key}");
            }
        }
    }
}
