/*
 * Lays out a header strip above a page area and switches which tab page is visible. Tabs arrive
 * through ItemSource, the content property, so tabs written as children in XAML land in it. Any
 * change to the collection runs Reload, which puts every tab into the page area, passes the
 * control's header values down and subscribes to each tab's HeaderChanged. UpdateHeaders then
 * rebuilds the whole strip, one column per tab, and sets each page's visibility. A header tap
 * calls SetPosition, which raises PositionChanging and then sets SelectedTabIndex; that change
 * reruns UpdateHeaders and then raises PositionChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace LorneTix.Passenger.Controls.TabView
{
    /// <summary>
    /// A header strip over the tabs' pages. Every tab stays in the tree, only the selected one is
    /// visible, so each keeps its bindings while hidden. The Header* values set on the control reach
    /// every tab that does not set its own.
    /// </summary>
    [ContentProperty(nameof(ItemSource))]
    public class TabViewControl : ContentView
    {
        /// <summary>
        /// The default value creator gives each control its own empty collection instead of one
        /// shared instance.
        /// </summary>
        public static readonly BindableProperty ItemSourceProperty =
            BindableProperty.Create(nameof(ItemSource), typeof(ObservableCollection<TabItem>), typeof(TabViewControl), null,
                defaultValueCreator: bindable => new ObservableCollection<TabItem>(),
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((TabViewControl)bindable).OnItemSourceChanged((ObservableCollection<TabItem>)oldValue, (ObservableCollection<TabItem>)newValue));

        /// <summary>
        /// TwoWay, so a tapped header writes the new index back to the bound source.
        /// </summary>
        public static readonly BindableProperty SelectedTabIndexProperty =
            BindableProperty.Create(nameof(SelectedTabIndex), typeof(int), typeof(TabViewControl), 0, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((TabViewControl)bindable).OnSelectedTabIndexChanged((int)oldValue, (int)newValue));

        /// <summary>
        /// Writes straight onto the header grid; this works because property changes only happen
        /// after the constructor has created _header.
        /// </summary>
        public static readonly BindableProperty HeaderBackgroundColorProperty =
            BindableProperty.Create(nameof(HeaderBackgroundColor), typeof(Color), typeof(TabViewControl), Color.Transparent,
                propertyChanged: (bindable, oldValue, newValue) => ((TabViewControl)bindable)._header.BackgroundColor = (Color)newValue);

        /// <summary>
        /// Each of these six values is passed down to the tabs by CreateTabValue on change and by
        /// Reload when tabs are loaded.
        /// </summary>
        public static readonly BindableProperty HeaderTabTextColorProperty =
            CreateTabValue(nameof(HeaderTabTextColor), typeof(Color), Color.Black, TabItem.HeaderTextColorProperty);

        public static readonly BindableProperty HeaderTabTextFontFamilyProperty =
            CreateTabValue(nameof(HeaderTabTextFontFamily), typeof(string), null, TabItem.HeaderTabTextFontFamilyProperty);

        public static readonly BindableProperty HeaderTabTextFontSizeProperty =
            CreateTabValue(nameof(HeaderTabTextFontSize), typeof(double), 14d, TabItem.HeaderTabTextFontSizeProperty);

        public static readonly BindableProperty HeaderSelectionUnderlineColorProperty =
            CreateTabValue(nameof(HeaderSelectionUnderlineColor), typeof(Color), Color.Black, TabItem.HeaderSelectionUnderlineColorProperty);

        public static readonly BindableProperty HeaderSelectionUnderlineThicknessProperty =
            CreateTabValue(nameof(HeaderSelectionUnderlineThickness), typeof(double), 2d, TabItem.HeaderSelectionUnderlineThicknessProperty);

        public static readonly BindableProperty HeaderSelectionUnderlineWidthProperty =
            CreateTabValue(nameof(HeaderSelectionUnderlineWidth), typeof(double), -1d, TabItem.HeaderSelectionUnderlineWidthProperty);

        /// <summary>
        /// Rebuilt from scratch by every UpdateHeaders; its views are never reused.
        /// </summary>
        private readonly Grid _header;
        private readonly Grid _pages;
        /// <summary>
        /// The collection actually in use; it equals ItemSource, or a private empty collection when
        /// ItemSource is null.
        /// </summary>
        private ObservableCollection<TabItem> _items;

        public TabViewControl()
        {
            _header = new Grid { ColumnSpacing = 0, RowSpacing = 0, BackgroundColor = HeaderBackgroundColor };
            _pages = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            // The pages go in row 1, under the header in row 0.
            Grid.SetRow(_pages, 1);

            var root = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            // The header row sizes to its content and the page row takes all the remaining height.
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            root.Children.Add(_header);
            root.Children.Add(_pages);
            Content = root;

            // The default collection is created on first read, which raises no property change.
            OnItemSourceChanged(null, ItemSource);
        }

        /// <summary>
        /// Raised on every tap of a tab header, with the tapped TabItem as the item.
        /// </summary>
        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        public event PositionChangingEventHandler PositionChanging;

        public event PositionChangedEventHandler PositionChanged;

        public ObservableCollection<TabItem> ItemSource
        {
            get => (ObservableCollection<TabItem>)GetValue(ItemSourceProperty);
            set => SetValue(ItemSourceProperty, value);
        }

        public int SelectedTabIndex
        {
            get => (int)GetValue(SelectedTabIndexProperty);
            set => SetValue(SelectedTabIndexProperty, value);
        }

        public Color HeaderBackgroundColor
        {
            get => (Color)GetValue(HeaderBackgroundColorProperty);
            set => SetValue(HeaderBackgroundColorProperty, value);
        }

        public Color HeaderTabTextColor
        {
            get => (Color)GetValue(HeaderTabTextColorProperty);
            set => SetValue(HeaderTabTextColorProperty, value);
        }

        public string HeaderTabTextFontFamily
        {
            get => (string)GetValue(HeaderTabTextFontFamilyProperty);
            set => SetValue(HeaderTabTextFontFamilyProperty, value);
        }

        public double HeaderTabTextFontSize
        {
            get => (double)GetValue(HeaderTabTextFontSizeProperty);
            set => SetValue(HeaderTabTextFontSizeProperty, value);
        }

        public Color HeaderSelectionUnderlineColor
        {
            get => (Color)GetValue(HeaderSelectionUnderlineColorProperty);
            set => SetValue(HeaderSelectionUnderlineColorProperty, value);
        }

        public double HeaderSelectionUnderlineThickness
        {
            get => (double)GetValue(HeaderSelectionUnderlineThicknessProperty);
            set => SetValue(HeaderSelectionUnderlineThicknessProperty, value);
        }

        public double HeaderSelectionUnderlineWidth
        {
            get => (double)GetValue(HeaderSelectionUnderlineWidthProperty);
            set => SetValue(HeaderSelectionUnderlineWidthProperty, value);
        }

        /// <summary>
        /// Shows the tab at position, unless it is out of range, already shown, or a PositionChanging
        /// handler cancels. The switch is immediate whatever animate says.
        /// </summary>
        public void SetPosition(int position, bool animate)
        {
            // An empty collection rejects every position. Tapping the header that is already
            // selected returns here, so it raises no PositionChanging or PositionChanged, though
            // the tap handler still raises ItemTapped.
            if (position < 0 || position >= _items.Count || position == SelectedTabIndex)
                return;

            var args = new PositionChangingEventArgs { OldPosition = SelectedTabIndex, NewPosition = position };
            PositionChanging?.Invoke(this, args);
            if (args.Canceled)
                return;

            // Setting SelectedTabIndex runs OnSelectedTabIndexChanged. Setting it directly or
            // through a binding skips this range check and PositionChanging, and an index such as
            // 5 with three tabs leaves every page hidden.
            SelectedTabIndex = position;
        }

        /// <summary>
        /// The part of a header above the selection underline: the tab's icon and text.
        /// </summary>
        protected virtual View CreateHeaderContent(TabItem item, bool isSelected)
        {
            // A selected tab uses HeaderIcon. An unselected one uses HeaderInactiveIcon where set,
            // or else HeaderIcon, so with only HeaderIcon set both states show the same image.
            var icon = isSelected || item.HeaderInactiveIcon == null ? item.HeaderIcon : item.HeaderInactiveIcon;
            // The padding is 4 units left and right and 8 units top and bottom; the stack is
            // centred in its column.
            var content = new StackLayout { Spacing = 2, Padding = new Thickness(4, 8), HorizontalOptions = LayoutOptions.Center };
            if (icon != null)
            {
                content.Children.Add(new Image
                {
                    Source = icon,
                    WidthRequest = item.HeaderIconSize,
                    HeightRequest = item.HeaderIconSize,
                    HorizontalOptions = LayoutOptions.Center
                });
            }

            // The label is always added, even when HeaderText is null. Unselected text is drawn at
            // 60 percent opacity to set it apart from the selected tab.
            content.Children.Add(new Label
            {
                Text = item.HeaderText,
                TextColor = item.HeaderTextColor,
                FontFamily = item.HeaderTabTextFontFamily,
                FontSize = item.HeaderTabTextFontSize,
                FontAttributes = item.HeaderTabTextFontAttributes,
                HorizontalTextAlignment = TextAlignment.Center,
                Opacity = isSelected ? 1d : 0.6d
            });
            return content;
        }

        /// <summary>
        /// Builds a control-level property whose change callback writes the new value onto the
        /// given TabItem property of every tab then in _items.
        /// </summary>
        private static BindableProperty CreateTabValue(string name, Type type, object defaultValue, BindableProperty tabProperty)
        {
            return BindableProperty.Create(name, type, typeof(TabViewControl), defaultValue,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    // This write also replaces values the tab set itself. Each tab whose value
                    // actually changes raises HeaderChanged, so one change with n tabs can rebuild
                    // the strip up to n times.
                    foreach (var item in ((TabViewControl)bindable)._items)
                        item.SetValue(tabProperty, newValue);
                });
        }

        /// <summary>
        /// Pairs each control property with the TabItem property it feeds. Static fields initialize
        /// in textual order, so this array must stay below the six properties it lists or it would
        /// hold nulls.
        /// </summary>
        private static readonly BindableProperty[][] TabValues =
        {
            new[] { HeaderTabTextColorProperty, TabItem.HeaderTextColorProperty },
            new[] { HeaderTabTextFontFamilyProperty, TabItem.HeaderTabTextFontFamilyProperty },
            new[] { HeaderTabTextFontSizeProperty, TabItem.HeaderTabTextFontSizeProperty },
            new[] { HeaderSelectionUnderlineColorProperty, TabItem.HeaderSelectionUnderlineColorProperty },
            new[] { HeaderSelectionUnderlineThicknessProperty, TabItem.HeaderSelectionUnderlineThicknessProperty },
            new[] { HeaderSelectionUnderlineWidthProperty, TabItem.HeaderSelectionUnderlineWidthProperty }
        };

        /// <summary>
        /// Detaches from the previous collection and its tabs so that they no longer trigger
        /// rebuilds of this control.
        /// </summary>
        private void OnItemSourceChanged(ObservableCollection<TabItem> oldItems, ObservableCollection<TabItem> newItems)
        {
            if (oldItems != null)
            {
                oldItems.CollectionChanged -= OnItemsCollectionChanged;
                foreach (var item in oldItems)
                    item.HeaderChanged -= OnItemHeaderChanged;
            }

            // A null ItemSource is replaced here by a private empty collection, so the other
            // methods never need a null check on _items.
            _items = newItems ?? new ObservableCollection<TabItem>();
            // Only the collection is subscribed here; each tab's HeaderChanged is subscribed in
            // Reload.
            _items.CollectionChanged += OnItemsCollectionChanged;
            Reload();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removed tabs are unsubscribed first, so later header changes on them no longer
            // rebuild this strip.
            if (e.OldItems != null)
            {
                foreach (TabItem item in e.OldItems)
                    item.HeaderChanged -= OnItemHeaderChanged;
            }

            // Every kind of change, whether add, remove, move or replace, rebuilds the whole page
            // area and header strip.
            Reload();
        }

        private void OnItemHeaderChanged(object sender, EventArgs e)
        {
            // Any header value change on any tab redraws all headers.
            UpdateHeaders();
        }

        /// <summary>
        /// Puts every tab's page into the page area, handing each the control's header values it
        /// does not set itself.
        /// </summary>
        private void Reload()
        {
            // Clearing first removes pages whose tabs have left the collection before the current
            // tabs are added back in order.
            _pages.Children.Clear();
            foreach (var item in _items)
            {
                foreach (var pair in TabValues)
                {
                    // Example: with HeaderTabTextColor set to red on the control, a tab with no
                    // colour of its own gets red and a tab with blue keeps blue. After the copy
                    // the tab counts as set, so later reloads leave it as is.
                    if (IsSet(pair[0]) && !item.IsSet(pair[1]))
                        item.SetValue(pair[1], GetValue(pair[0]));
                }

                // Removing before adding keeps the subscription single when Reload runs again for
                // tabs already subscribed; removing a handler that was never added does nothing.
                item.HeaderChanged -= OnItemHeaderChanged;
                item.HeaderChanged += OnItemHeaderChanged;
                // Every tab is added to the page area; UpdateHeaders decides which one is visible.
                _pages.Children.Add(item);
            }

            UpdateHeaders();
        }

        private void OnSelectedTabIndexChanged(int oldIndex, int newIndex)
        {
            // The headers are updated first, so PositionChanged handlers already see the new page
            // visible.
            UpdateHeaders();
            PositionChanged?.Invoke(this, new PositionChangedEventArgs { OldPosition = oldIndex, NewPosition = newIndex });
        }

        /// <summary>
        /// Redraws the header strip, one equal column a tab, and shows only the selected page.
        /// </summary>
        private void UpdateHeaders()
        {
            _header.Children.Clear();
            _header.ColumnDefinitions.Clear();

            for (var i = 0; i < _items.Count; i++)
            {
                var item = _items[i];
                var isSelected = i == SelectedTabIndex;
                // Only the selected page is visible; the others stay in the page area, hidden.
                item.IsVisible = isSelected;

                // Unselected underlines get opacity 0 rather than IsVisible false, so they keep
                // their space and all headers stay the same height.
                var underline = new BoxView
                {
                    Color = item.HeaderSelectionUnderlineColor,
                    HeightRequest = item.HeaderSelectionUnderlineThickness,
                    WidthRequest = item.HeaderSelectionUnderlineWidth,
                    HorizontalOptions = item.HeaderSelectionUnderlineWidth < 0 ? LayoutOptions.Fill : LayoutOptions.Center,
                    Opacity = isSelected ? 1d : 0d
                };

                var cell = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.End };
                cell.Children.Add(CreateHeaderContent(item, isSelected));
                cell.Children.Add(underline);

                // A copy of the index is needed because the for loop variable is shared across
                // iterations; without it, every tap would use the loop's final value.
                var position = i;
                cell.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        // SetPosition may reject or cancel the change, but ItemTapped is raised
                        // either way, with no group and the tapped tab as the item.
                        SetPosition(position, true);
                        ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item));
                    })
                });

                // Each column has a star width of 1, so tabs share the width evenly; for example,
                // three tabs in a 360-wide strip get 120 each.
                _header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                Grid.SetColumn(cell, i);
                _header.Children.Add(cell);
            }
        }
    }
}
