/*
 * Builds a page in code with two tabs, completed and upcoming rides, each holding a list bound to
 * the Prism-autowired view model and a message layout shown in the list's place when it has no
 * rides. InitializeComponent registers two row templates whose loaders build every row on demand:
 * a framed cell with the route map, driver picture, name, price and details, plus command buttons
 * for upcoming rides that bind through the page's own binding context. The constructor reads
 * stored display values and hooks the completed tab's grid, so each layout pass tells the view
 * model the pixel size the route map needs. On Android each row also gets a Skia canvas, and the
 * page's paint handler draws a rounded border on it. Resources are looked up on the page first,
 * then on the application.
 */
using LorneTix.Passenger.Behaviors.InfiniteScroll;
using LorneTix.Passenger.Controls;
using LorneTix.Passenger.Controls.TabView;
using LorneTix.Passenger.ViewModels;
using Prism.Behaviors;
using Prism.Navigation.Xaml;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyRidesPage : ContentPage
    {
        /// <summary>
        /// Registered in the page's name scope as "This"; row templates find the page by that name
        /// and use it as a binding source to reach the view model from inside rows, whose binding
        /// context is the ride item.
        /// </summary>
        MyRidesPage This;
        /// <summary>
        /// Assigned in InitializeComponent; the constructor subscribes to its LayoutChanged, so
        /// InitializeComponent has to run first.
        /// </summary>
        Grid CompletedRidesGridCtrl;
        /// <summary>
        /// Its horizontal margin is subtracted from the grid width when the route map width is
        /// computed.
        /// </summary>
        ListView CompletedRidesListViewCtrl;
        Grid UpcomingRidesGridCtrl;

        /// <summary>
        /// Filled from the stored display values; they stay 0 when nothing is stored.
        /// </summary>
        double _width;
        double _height;
        /// <summary>
        /// Pixels per layout unit; stays 1.0 when no display values are stored, so sizes then pass
        /// through unscaled.
        /// </summary>
        readonly double _density = 1.0;
        double _tripImageHeight;

        /// <summary>
        /// The "BorderColor" resource converted once for Skia, so every row's paint handler uses it
        /// without converting again.
        /// </summary>
        SKColor _borderColor;

        /// <summary>
        /// Null until Prism's autowiring sets the binding context.
        /// </summary>
        MyRidesPageViewModel ViewModel =>
            (MyRidesPageViewModel)BindingContext;

        public MyRidesPage()
        {
            // Has to come first: it creates the controls, fills the resources read below and
            // assigns the grid field used for the event subscription.
            InitializeComponent();

            // The stored value is expected as "width;height;density" with invariant-culture
            // numbers, for example "360;640;3" giving a density of 3.
            var deviceDisplay = Preferences.Get("DeviceDisplay", string.Empty);

            if (!string.IsNullOrWhiteSpace(deviceDisplay))
            {
                var displayValues = deviceDisplay.Split(';');

                // A value with fewer than three parts, or a part that is not a number, throws here
                // and the page is not built.
                _width = double.Parse(displayValues[0], CultureInfo.InvariantCulture);
                _height = double.Parse(displayValues[1], CultureInfo.InvariantCulture);
                _density = double.Parse(displayValues[2], CultureInfo.InvariantCulture);
            }

            // Reads the 100.0 that InitializeComponent adds, so the requested map height matches
            // the height each row's map cell is given.
            _tripImageHeight = (double)Resources["TripImageHeight"];
            _borderColor = ((Xamarin.Forms.Color)Resources["BorderColor"]).ToSKColor();

            // Only the completed tab's grid reports layout changes; the upcoming rows use the same
            // image height and presumably the same tab width.
            CompletedRidesGridCtrl.LayoutChanged += OnGridLayoutChanged;
        }

        void OnGridLayoutChanged(object sender, EventArgs e)
        {
            // Layout can happen before the view model is attached; the size is then simply not
            // sent until a later layout pass.
            if (sender is Grid grid && ViewModel != null)
            {
                // Width is the grid less the list's 8 + 8 margin, scaled to pixels: a grid 360
                // wide at density 3 gives (360 - 16) * 3 = 1032 by 100 * 3 = 300.
                ViewModel.TripImageSize = new Size(
                    (grid.Width - CompletedRidesListViewCtrl.Margin.HorizontalThickness) * _density,
                    _tripImageHeight * _density);
            }
        }

        /// <summary>
        /// Shared by every row: CreateCell hooks each row's canvas to this handler, which reads the
        /// size from the sender on each call.
        /// </summary>
        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKCanvasView canvasView = (SKCanvasView)sender;
            SKImageInfo info = args.Info;

            // Pixel size over layout size gives pixels per unit for this surface, for example 825
            // pixels over 300 units gives 2.75.
            double xKoefficient = info.Width / canvasView.Width;
            double yKoefficient = info.Height / canvasView.Height;

            SKCanvas canvas = args.Surface.Canvas;

            // Clearing to transparent leaves the frame and content under the canvas visible, so
            // only the stroke shows.
            canvas.Clear();

            // A 1-unit stroke scaled to pixels; at 2.75 pixels per unit it becomes 2 pixels, since
            // ToPixels drops the fraction.
            using (SKPaint borderPaint = new SKPaint
            {
                Color = _borderColor,
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                StrokeWidth = (float)ToPixels(1, xKoefficient)
            })
            {
                // The rectangle spans the whole surface, and the 3-unit corner radius is scaled
                // separately on each axis, 8 pixels each at 2.75, to match the frame's corner
                // radius of 3.
                canvas.DrawRoundRect(
                    new SKRoundRect(
                        new SKRect(0f, 0f, info.Width, info.Height),
                        (float)ToPixels(3, xKoefficient),
                        (float)ToPixels(3, yKoefficient)),
                    borderPaint);
            }
        }

        /// <summary>
        /// Multiplies and truncates toward zero, so 2.75 becomes 2 and any product under 1 becomes
        /// 0.
        /// </summary>
        static int ToPixels(double value, double density) =>
            (int)(value * density);

        /// <summary>
        /// Builds the page in code; the page has no XAML.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            var rootGrid = new Grid();
            var navBarLayout = new StackLayout();
            var navBar = new NavBar();
            var tabView = new TabViewControl();
            var CompletedRidesGridCtrl = new Grid();
            var CompletedRidesListViewCtrl = new ListView(ListViewCachingStrategy.RecycleElement);
            var UpcomingRidesGridCtrl = new Grid();
            var upcomingRidesListView = new ListView(ListViewCachingStrategy.RecycleElement);

            INameScope __namescope = new NameScope();
            NameScope.SetNameScope(this, __namescope);
            __namescope.RegisterName ("This",this);
            if (this.StyleId == null)
                this.StyleId = "This";
            __namescope.RegisterName ("CompletedRidesGridCtrl",CompletedRidesGridCtrl);
            if (CompletedRidesGridCtrl.StyleId == null)
                CompletedRidesGridCtrl.StyleId = "CompletedRidesGridCtrl";
            __namescope.RegisterName ("CompletedRidesListViewCtrl",CompletedRidesListViewCtrl);
            if (CompletedRidesListViewCtrl.StyleId == null)
                CompletedRidesListViewCtrl.StyleId = "CompletedRidesListViewCtrl";
            __namescope.RegisterName ("UpcomingRidesGridCtrl",UpcomingRidesGridCtrl);
            if (UpcomingRidesGridCtrl.StyleId == null)
                UpcomingRidesGridCtrl.StyleId = "UpcomingRidesGridCtrl";
            this.This = this;
            this.CompletedRidesGridCtrl = CompletedRidesGridCtrl;
            this.CompletedRidesListViewCtrl = CompletedRidesListViewCtrl;
            this.UpcomingRidesGridCtrl = UpcomingRidesGridCtrl;
            Prism.Mvvm.ViewModelLocator.SetAutowireViewModel(this, true);
            this.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Color(0.9490196108818054, 0.9490196108818054, 0.9490196108818054, 1.0));
            this.SetValue(global::Xamarin.Forms.NavigationPage.HasNavigationBarProperty, false);
            this.Resources.Add("TopRowHeight", 34.0);
            this.Resources.Add("BottomRowHeight", 28.0);
            this.Resources.Add("TripImageHeight", 100.0);
            this.Resources.Add("BorderColor", new global::Xamarin.Forms.Color(0.6196078658103943, 0.6196078658103943, 0.6196078658103943, 1.0));

            var frameBorderColor = new OnPlatform<Color>();
            frameBorderColor.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = GetStaticResource("WhiteColor") });
            frameBorderColor.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = GetStaticResource("BorderColor") });
            this.Resources.Add("FrameBorderColor", frameBorderColor);

            AddRideTemplate("CompletedRideTemplate", new CompletedRideTemplateLoader());
            AddRideTemplate("UpcomingRideTemplate", new UpcomingRideTemplateLoader());

            rootGrid.SetBinding(View.MarginProperty, "PageMargin");
            rootGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
            rootGrid.VerticalOptions = LayoutOptions.FillAndExpand;
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            Grid.SetRow(navBarLayout, 0);
            navBarLayout.SetBinding(Xamarin.Forms.Layout.PaddingProperty, "MenuPadding");
            navBarLayout.BackgroundColor = (Color)GetStaticResource("BlueColor");

            navBar.SetValue(NavBar.TitleProperty, "My rides");
            navBar.BackgroundColor = (Color)GetStaticResource("BlueColor");
            navBar.SetValue(NavBar.ButtonImageProperty, ImageSource.FromFile("back.png"));
            navBar.HorizontalOptions = LayoutOptions.FillAndExpand;
            var goBackProvider = new Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
            goBackProvider.Add(typeof(IProvideValueTarget), new Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(new object[] { navBar, navBarLayout, rootGrid, this }, NavBar.NavigationCommandProperty, __namescope));
            var goBackCommand = ((IMarkupExtension<ICommand>)new GoBackExtension()).ProvideValue(goBackProvider);
            navBar.SetValue(NavBar.NavigationCommandProperty, goBackCommand);
            navBar.VerticalOptions = LayoutOptions.Start;
            navBarLayout.Children.Add(navBar);
            rootGrid.Children.Add(navBarLayout);

            Grid.SetRow(tabView, 1);
            tabView.Margin = new Thickness(12, 8, 12, 0);
            tabView.BackgroundColor = (Color)GetStaticResource("WhiteColor");
            tabView.HeaderBackgroundColor = (Color)GetStaticResource("WhiteColor");
            tabView.HorizontalOptions = LayoutOptions.FillAndExpand;
            tabView.VerticalOptions = LayoutOptions.FillAndExpand;

            SetUpRidesList(CompletedRidesListViewCtrl, "Completed");
            var infiniteScrollBehavior = new InfiniteScrollBehavior();
            infiniteScrollBehavior.SetBinding(InfiniteScrollBehavior.IsLoadingMoreProperty, "IsCompletedRidesBusy");
            CompletedRidesListViewCtrl.Behaviors.Add(infiniteScrollBehavior);
            var rideTappedBehavior = new EventToCommandBehavior();
            rideTappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "CompletedRideTappedCommand");
            rideTappedBehavior.SetValue(EventToCommandBehavior.EventArgsParameterPathProperty, "Item");
            rideTappedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ItemTapped");
            CompletedRidesListViewCtrl.Behaviors.Add(rideTappedBehavior);
            CompletedRidesGridCtrl.Children.Add(CompletedRidesListViewCtrl);
            CompletedRidesGridCtrl.Children.Add(CreateNoRidesLayout("Completed", "You have not completed any rides yet!", "A high - end car is waiting..."));
            ((Collection<TabItem>)tabView.GetValue(TabViewControl.ItemSourceProperty)).Add(CreateRidesTab("COMPLETED", CompletedRidesGridCtrl));

            SetUpRidesList(upcomingRidesListView, "Upcoming");
            UpcomingRidesGridCtrl.Children.Add(upcomingRidesListView);
            UpcomingRidesGridCtrl.Children.Add(CreateNoRidesLayout("Upcoming", "You have no upcoming rides."));
            ((Collection<TabItem>)tabView.GetValue(TabViewControl.ItemSourceProperty)).Add(CreateRidesTab("UPCOMING", UpcomingRidesGridCtrl));

            rootGrid.Children.Add(tabView);
            this.Content = rootGrid;
        }

        /// <summary>
        /// Adds to the page's resources, under <paramref name="key"/>, a template whose rows
        /// <paramref name="loader"/> builds.
        /// </summary>
        private void AddRideTemplate(string key, RideTemplateLoader loader)
        {
            // Building the template from the loader's method means each row gets its own new cell
            // tree instead of one shared instance.
            var template = new DataTemplate();
            // Set before the template can be loaded, because rows are built later, when the lists
            // ask for them.
            loader.parentValues = new object[] { template, this };
            // The loader uses the page to look up resources, to find the page by its "This" name,
            // and to hook rows' canvases to the page's paint handler.
            loader.root = this;
            ((IDataTemplate)template).LoadTemplate = new Func<object>(loader.LoadDataTemplate);
            // Lists look the template up by this key in SetUpRidesList, so both templates have to
            // be added before the lists are set up.
            this.Resources.Add(key, template);
        }

        /// <summary>
        /// A tab of the page, with <paramref name="content"/> filling it.
        /// </summary>
        private TabItem CreateRidesTab(string headerText, Grid content)
        {
            var tab = new TabItem();
            // Color and thickness of the underline under the selected tab's header.
            tab.SetValue(TabItem.HeaderSelectionUnderlineColorProperty, new global::Xamarin.Forms.Color(0.42352941632270813, 0.772549033164978, 0.6274510025978088, 1.0));
            tab.SetValue(TabItem.HeaderSelectionUnderlineThicknessProperty, 1.0);
            // The font is looked up by key, on the page first and then on the application.
            tab.HeaderTabTextFontFamily = (string)GetStaticResource("Roboto-Regular");
            tab.SetValue(TabItem.HeaderTabTextFontSizeProperty, 13.0);
            tab.SetValue(TabItem.HeaderTextProperty, headerText);
            tab.HeaderTextColor = (Color)GetStaticResource("BlackColor");

            // Filling both ways lets the list or the empty message take the whole tab area.
            content.HorizontalOptions = LayoutOptions.FillAndExpand;
            content.VerticalOptions = LayoutOptions.FillAndExpand;
            tab.SetValue(TabItem.ContentProperty, content);
            return tab;
        }

        /// <summary>
        /// Binds a list to the view model's rides of one <paramref name="kind"/>, "Completed" or
        /// "Upcoming": {kind}Rides, shown with the {kind}RideTemplate resource while
        /// Has{kind}Rides, refreshed by pulling through Refresh{kind}RidesCommand while
        /// Is{kind}RidesBusy.
        /// </summary>
        private void SetUpRidesList(ListView list, string kind)
        {
            // The 8 on each side adds up to the 16 units that OnGridLayoutChanged subtracts from
            // the grid width.
            list.Margin = new Thickness(8, 3, 8, 0);
            list.HasUnevenRows = true;
            list.IsPullToRefreshEnabled = true;
            list.BackgroundColor = (Color)GetStaticResource("WhiteColor");
            // The refresh spinner follows the view model's busy flag, so it shows whatever starts
            // the load, not only a pull.
            list.SetBinding(ListView.IsRefreshingProperty, $"Is{kind}RidesBusy");
            list.SetBinding(VisualElement.IsVisibleProperty, $"Has{kind}Rides");
            // The template resource has to exist already; a missing key falls through to the
            // application's resources, whose indexer throws for an absent key.
            list.ItemTemplate = (DataTemplate)GetStaticResource($"{kind}RideTemplate");
            list.SetBinding(ListView.ItemsSourceProperty, $"{kind}Rides");
            list.SetBinding(ListView.RefreshCommandProperty, $"Refresh{kind}RidesCommand");
            // Rows are never shown as selected; the completed list reacts to taps through its
            // ItemTapped behavior instead.
            list.SelectionMode = ListViewSelectionMode.None;
            list.SeparatorVisibility = SeparatorVisibility.None;
        }

        /// <summary>
        /// The grey lines shown in the middle of a tab while it has no rides of the
        /// <paramref name="kind"/>, that is while Has{kind}Rides is false.
        /// </summary>
        private StackLayout CreateNoRidesLayout(string kind, params string[] texts)
        {
            var layout = new StackLayout();
            layout.HorizontalOptions = LayoutOptions.Center;
            // Bound to the same flag as the list's IsVisible, but through the NotConverter
            // resource, which makes this layout and the list take turns.
            layout.SetBinding(VisualElement.IsVisibleProperty, new Binding($"Has{kind}Rides", converter: (IValueConverter)GetStaticResource("NotConverter")));
            layout.VerticalOptions = LayoutOptions.Center;

            // One centered label per text: the completed tab gets two lines, the upcoming tab one,
            // and no texts gives an empty layout.
            foreach (var text in texts)
            {
                var label = new Label();
                label.FontFamily = (string)GetStaticResource("Roboto-Regular");
                label.FontSize = 14;
                label.HorizontalTextAlignment = TextAlignment.Center;
                label.Text = text;
                // Same color values as the page's "BorderColor" resource, written inline.
                label.TextColor = new global::Xamarin.Forms.Color(0.6196078658103943, 0.6196078658103943, 0.6196078658103943, 1.0);
                layout.Children.Add(label);
            }
            return layout;
        }

        /// <summary>
        /// Page resources win over application ones with the same key, so the page's "BorderColor"
        /// hides any application-wide one.
        /// </summary>
        private object GetStaticResource(string key) {
            if (this.Resources.TryGetValue(key, out var value))
                return value;
            // The application's dictionary indexer throws when the key is absent there too.
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds what the rows of both lists share: the framed cell with the route map on top,
        /// the driver's picture, name and price under it, and the border drawn on Android.
        /// </summary>
        private abstract class RideTemplateLoader {

            /// <summary>
            /// Set by AddRideTemplate to the template and the page; nothing in these loaders reads
            /// it.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Set by AddRideTemplate before any row is built; every resource lookup and both
            /// "This" lookups go through it.
            /// </summary>
            internal MyRidesPage root;

            /// <summary>
            /// Builds one complete row each time the list needs a new cell; each subclass passes
            /// its own content to CreateCell.
            /// </summary>
            internal abstract object LoadDataTemplate();

            /// <summary>
            /// The row's cell: the route map, named TripImageCtrl in the cell, with its loading
            /// indicator, then <paramref name="content"/>, in a frame with the border drawn over
            /// it on Android. The border lets touches through when
            /// <paramref name="borderPassesTouches"/>.
            /// </summary>
            protected Xamarin.Forms.ViewCell CreateCell(bool borderPassesTouches, params Xamarin.Forms.View[] content) {
                Xamarin.Forms.ViewCell TripViewTemplate = new Xamarin.Forms.ViewCell();
                Xamarin.Forms.Frame TripsHolderFrame = new Xamarin.Forms.Frame();
                Xamarin.Forms.Grid grid = new Xamarin.Forms.Grid();
                Xamarin.Forms.StackLayout DataContent = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.Grid TripImageCell = new Xamarin.Forms.Grid();
                FFImageLoading.Forms.CachedImage TripImageCtrl = new FFImageLoading.Forms.CachedImage();
                Xamarin.Forms.ActivityIndicator TripImageLoader = new Xamarin.Forms.ActivityIndicator();
                SkiaSharp.Views.Forms.SKCanvasView CustomHeaderSurface = new SkiaSharp.Views.Forms.SKCanvasView();

                // Each cell gets its own name scope, so every row can register "TripImageCtrl"
                // without clashing with other rows or the page.
                Xamarin.Forms.Internals.NameScope nameScope = new Xamarin.Forms.Internals.NameScope();
                Xamarin.Forms.Internals.NameScope.SetNameScope(TripViewTemplate, nameScope);
                ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("TripImageCtrl", TripImageCtrl);
                if (TripImageCtrl.StyleId == null) {
                    TripImageCtrl.StyleId = "TripImageCtrl";
                }

                TripsHolderFrame.Margin = new Xamarin.Forms.Thickness(0, 6);
                // The platform value is picked when cast to Color: WhiteColor on Android, where
                // the Skia border draws the visible line, and BorderColor on iOS.
                TripsHolderFrame.BorderColor = (Xamarin.Forms.Color)(Xamarin.Forms.OnPlatform<Xamarin.Forms.Color>)GetResource("FrameBorderColor");
                TripsHolderFrame.CornerRadius = 3f;
                // Clipping keeps the map and the content inside the frame's rounded corners.
                TripsHolderFrame.IsClippedToBounds = true;

                grid.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;

                DataContent.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                DataContent.Orientation = Xamarin.Forms.StackOrientation.Vertical;

                // The cell and the image both use the page's TripImageHeight, the same height
                // OnGridLayoutChanged sends to the view model.
                TripImageCell.HeightRequest = (double)GetResource("TripImageHeight");
                TripImageCell.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                TripImageCell.VerticalOptions = Xamarin.Forms.LayoutOptions.StartAndExpand;

                // AspectFit keeps the whole map image visible inside the fixed-height cell without
                // cropping.
                TripImageCtrl.Aspect = Xamarin.Forms.Aspect.AspectFit;
                TripImageCtrl.HeightRequest = (double)GetResource("TripImageHeight");
                TripImageCtrl.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                // The source comes from the ride item, the row's binding context.
                TripImageCtrl.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "RideImageSource");
                TripImageCtrl.VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                TripImageCell.Children.Add(TripImageCtrl);

                // The indicator's binding context is the image control itself, so "IsLoading"
                // below reads the image's loading state rather than a property of the ride.
                TripImageLoader.BindingContext = TripImageCtrl;
                TripImageLoader.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                TripImageLoader.SetBinding(Xamarin.Forms.ActivityIndicator.IsRunningProperty, "IsLoading");
                // The indicator shows and spins only while the map image loads, centered over it
                // in the same grid cell.
                TripImageLoader.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "IsLoading");
                TripImageLoader.VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
                TripImageCell.Children.Add(TripImageLoader);
                DataContent.Children.Add(TripImageCell);

                // The caller's views stack below the map in the order given.
                foreach (var view in content) {
                    DataContent.Children.Add(view);
                }
                // The content and, below, the canvas share the grid's single cell, so the canvas
                // lies over the whole row.
                grid.Children.Add(DataContent);

                CustomHeaderSurface.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                // Because the canvas covers the row, without this it would take touches meant for
                // controls under it, such as the upcoming rows' buttons.
                if (borderPassesTouches) {
                    CustomHeaderSurface.InputTransparent = true;
                }
                // The canvas is created on every platform but shown only on Android.
                CustomHeaderSurface.IsVisible = Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android;
                // Every row's canvas uses the page's one handler, which reads the sender to size
                // the border.
                CustomHeaderSurface.PaintSurface += new System.EventHandler<SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs>(root.OnCanvasViewPaintSurface);
                CustomHeaderSurface.VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                grid.Children.Add(CustomHeaderSurface);

                TripsHolderFrame.Content = grid;
                TripViewTemplate.View = TripsHolderFrame;
                return TripViewTemplate;
            }

            /// <summary>
            /// The driver's round picture, at the top of the row when
            /// <paramref name="pictureAtTop"/>, and a column with the driver's name and the price
            /// bound to <paramref name="pricePath"/>, followed by <paramref name="lines"/>.
            /// </summary>
            protected Xamarin.Forms.StackLayout CreateDetailsRow(string pricePath, bool pictureAtTop, params Xamarin.Forms.View[] lines) {
                // Picture on the left, then a column with the name and price line followed by the
                // caller's lines.
                Xamarin.Forms.StackLayout RideDetailsRow = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.Frame RideDriverImgHolder = new Xamarin.Forms.Frame();
                FFImageLoading.Forms.CachedImage RideDriverImg = new FFImageLoading.Forms.CachedImage();
                Xamarin.Forms.StackLayout SourceDestCol = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.StackLayout SourceDestSubRowDriver = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.Label RideDriverName = new Xamarin.Forms.Label();
                Xamarin.Forms.Label RidePrice = new Xamarin.Forms.Label();

                RideDetailsRow.Padding = new Xamarin.Forms.Thickness(4.0, 4.0);
                RideDetailsRow.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                RideDetailsRow.Orientation = Xamarin.Forms.StackOrientation.Horizontal;

                RideDriverImgHolder.Margin = new Xamarin.Forms.Thickness(10.0, 0.0);
                RideDriverImgHolder.BackgroundColor = new Xamarin.Forms.Color(0.9490196108818054, 0.9490196108818054, 0.9490196108818054, 1.0);
                // A radius of half the 54-unit size makes the holder a circle.
                RideDriverImgHolder.CornerRadius = 27f;
                RideDriverImgHolder.HasShadow = false;
                RideDriverImgHolder.HeightRequest = 54.0;
                RideDriverImgHolder.WidthRequest = 54.0;
                // Otherwise the picture keeps the default vertical option and sits in the row's
                // full height.
                if (pictureAtTop) {
                    RideDriverImgHolder.VerticalOptions = Xamarin.Forms.LayoutOptions.Start;
                }

                RideDriverImg.Aspect = Xamarin.Forms.Aspect.AspectFit;
                // Driver pictures are cached in memory only, and DownsampleToViewSize decodes them
                // at the 50-unit view size.
                RideDriverImg.CacheType = FFImageLoading.Cache.CacheType.Memory;
                RideDriverImg.DownsampleToViewSize = true;
                // Shown when the driver's picture fails to load.
                RideDriverImg.ErrorPlaceholder = (Xamarin.Forms.ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("client_default_avatar.png");
                RideDriverImg.HeightRequest = 50.0;
                RideDriverImg.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                RideDriverImg.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "DriverImageUrl");
                RideDriverImg.VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
                RideDriverImg.WidthRequest = 50.0;
                // Crops the driver's picture to a circle inside the round holder.
                RideDriverImg.Transformations.Add(new FFImageLoading.Transformations.CircleTransformation());
                RideDriverImgHolder.Content = RideDriverImg;
                RideDetailsRow.Children.Add(RideDriverImgHolder);

                // The 30 on the right keeps the price away from the frame's right edge.
                SourceDestCol.Margin = new Xamarin.Forms.Thickness(10.0, 0.0, 30.0, 0.0);
                SourceDestCol.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                SourceDestCol.Orientation = Xamarin.Forms.StackOrientation.Vertical;

                SourceDestSubRowDriver.HeightRequest = 30.0;
                SourceDestSubRowDriver.Orientation = Xamarin.Forms.StackOrientation.Horizontal;

                RideDriverName.FontFamily = (string)GetResource("Roboto-Bold");
                RideDriverName.FontSize = 14.0;
                RideDriverName.HorizontalOptions = Xamarin.Forms.LayoutOptions.StartAndExpand;
                RideDriverName.SetBinding(Xamarin.Forms.Label.TextProperty, "DriverName");
                RideDriverName.TextColor = (Xamarin.Forms.Color)GetResource("BlackColor");
                RideDriverName.VerticalOptions = Xamarin.Forms.LayoutOptions.End;
                SourceDestSubRowDriver.Children.Add(RideDriverName);

                RidePrice.FontFamily = (string)GetResource("Roboto-Bold");
                RidePrice.FontSize = 14.0;
                // EndAndExpand with end alignment pushes the price to the right of the name.
                RidePrice.HorizontalOptions = Xamarin.Forms.LayoutOptions.EndAndExpand;
                RidePrice.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End;
                // The price path comes from the caller and is shown with two decimals after a euro
                // sign: 12.5 becomes "€12.50".
                RidePrice.SetBinding(Xamarin.Forms.Label.TextProperty, new Xamarin.Forms.Binding(pricePath, stringFormat: "€{0:F2}"));
                RidePrice.TextColor = (Xamarin.Forms.Color)GetResource("BlackColor");
                RidePrice.VerticalOptions = Xamarin.Forms.LayoutOptions.End;
                SourceDestSubRowDriver.Children.Add(RidePrice);
                SourceDestCol.Children.Add(SourceDestSubRowDriver);

                // Extra lines go below the name and price line, in the order given.
                foreach (var line in lines) {
                    SourceDestCol.Children.Add(line);
                }
                RideDetailsRow.Children.Add(SourceDestCol);
                return RideDetailsRow;
            }

            /// <summary>
            /// A line of the details in the regular font, 13 units, black.
            /// </summary>
            protected Xamarin.Forms.Label CreateDetailsLabel(Xamarin.Forms.BindingBase text) {
                Xamarin.Forms.Label label = new Xamarin.Forms.Label();
                label.FontFamily = (string)GetResource("Roboto-Regular");
                label.FontSize = 13.0;
                // Takes a prepared binding so callers can add a format, such as the "From: "
                // prefix.
                label.SetBinding(Xamarin.Forms.Label.TextProperty, text);
                label.TextColor = (Xamarin.Forms.Color)GetResource("BlackColor");
                return label;
            }

            protected object GetResource(string key) {
                object value;
                // Same order as the page's GetStaticResource: page first, then application, whose
                // indexer throws for a missing key.
                if (root.Resources != null && root.Resources.TryGetValue(key, out value)) {
                    return value;
                }
                return Xamarin.Forms.Application.Current.Resources[key];
            }
        }

        /// <summary>
        /// Row of a completed ride: the route map, the driver, the price, the car type and the
        /// date, with the ride's id and status in the development environment.
        /// </summary>
        private sealed class CompletedRideTemplateLoader : RideTemplateLoader {

            internal override object LoadDataTemplate() {
                // A single-cell grid: the background bands and the details row overlap in it.
                Xamarin.Forms.Grid RideDetailsCell = new Xamarin.Forms.Grid();
                // Stacks a white band of TopRowHeight (34) over a grey band of BottomRowHeight
                // (28), drawn behind the details row as its two-tone background.
                Xamarin.Forms.StackLayout RowBackgrounds = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.BoxView TopRowHeight = new Xamarin.Forms.BoxView();
                Xamarin.Forms.BoxView BottomRowHeight = new Xamarin.Forms.BoxView();
                Xamarin.Forms.StackLayout SourceDestSubRow = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.Label RideCarTypeLabel = CreateDetailsLabel(new Xamarin.Forms.Binding("DriverCarType"));
                // Shows the day without a leading zero, the abbreviated month name and a
                // four-digit year.
                Xamarin.Forms.Label RideDateTimeLabel = CreateDetailsLabel(new Xamarin.Forms.Binding("DateTime", stringFormat: "{0:d-MMM-yyyy}"));
                Xamarin.Forms.StackLayout DevInfo = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.StackLayout DevInfoRow = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.Label RideIdLabel = new Xamarin.Forms.Label();
                Xamarin.Forms.Label RideStatusText = new Xamarin.Forms.Label();

                RowBackgrounds.Orientation = Xamarin.Forms.StackOrientation.Vertical;

                TopRowHeight.BackgroundColor = new Xamarin.Forms.Color(1.0, 1.0, 1.0, 1.0);
                TopRowHeight.HeightRequest = (double)GetResource("TopRowHeight");
                TopRowHeight.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                RowBackgrounds.Children.Add(TopRowHeight);

                BottomRowHeight.BackgroundColor = new Xamarin.Forms.Color(0.9490196108818054, 0.9490196108818054, 0.9490196108818054, 1.0);
                BottomRowHeight.HeightRequest = (double)GetResource("BottomRowHeight");
                BottomRowHeight.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                RowBackgrounds.Children.Add(BottomRowHeight);
                RideDetailsCell.Children.Add(RowBackgrounds);

                // Car type on the left, date pushed to the right.
                SourceDestSubRow.HeightRequest = 24.0;
                SourceDestSubRow.Orientation = Xamarin.Forms.StackOrientation.Horizontal;

                RideCarTypeLabel.HorizontalOptions = Xamarin.Forms.LayoutOptions.StartAndExpand;
                RideCarTypeLabel.VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
                SourceDestSubRow.Children.Add(RideCarTypeLabel);

                RideDateTimeLabel.HorizontalOptions = Xamarin.Forms.LayoutOptions.EndAndExpand;
                RideDateTimeLabel.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End;
                RideDateTimeLabel.VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
                SourceDestSubRow.Children.Add(RideDateTimeLabel);

                // Binds the "Price" property and keeps the driver picture vertically centered.
                Xamarin.Forms.StackLayout RideDetailsRow = CreateDetailsRow("Price", false, SourceDestSubRow);
                RideDetailsRow.VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                RideDetailsCell.Children.Add(RideDetailsRow);

                DevInfo.BackgroundColor = Xamarin.Forms.Color.CadetBlue;
                // The binding source is the page, so "BindingContext.IsDevEnv" reads the page's
                // view model rather than the ride.
                DevInfo.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, new Xamarin.Forms.Binding("BindingContext.IsDevEnv", source: root.FindByName<object>("This")));
                DevInfo.Orientation = Xamarin.Forms.StackOrientation.Vertical;

                DevInfoRow.Orientation = Xamarin.Forms.StackOrientation.Horizontal;
                DevInfoRow.Spacing = 5.0;

                RideIdLabel.FontFamily = (string)GetResource("Roboto-Light");
                RideIdLabel.FontSize = 10.0;
                // Id and status come from the ride item, each shown with its prefix.
                RideIdLabel.SetBinding(Xamarin.Forms.Label.TextProperty, new Xamarin.Forms.Binding("Id", stringFormat: "Id: {0}"));
                DevInfoRow.Children.Add(RideIdLabel);

                RideStatusText.FontFamily = (string)GetResource("Roboto-Light");
                RideStatusText.FontSize = 10.0;
                RideStatusText.SetBinding(Xamarin.Forms.Label.TextProperty, new Xamarin.Forms.Binding("Status", stringFormat: "Status: {0}"));
                DevInfoRow.Children.Add(RideStatusText);
                DevInfo.Children.Add(DevInfoRow);

                // The canvas does not pass touches here; this row has no buttons of its own.
                return CreateCell(false, RideDetailsCell, DevInfo);
            }
        }

        /// <summary>
        /// Row of an upcoming ride: the route map, the driver, the estimated price, the pickup time
        /// and addresses, and the notes, change and cancel buttons of the page's view model.
        /// </summary>
        private sealed class UpcomingRideTemplateLoader : RideTemplateLoader {

            internal override object LoadDataTemplate() {
                // Date with hour and minute in 24-hour form.
                Xamarin.Forms.Label RideDateTimeLabel = CreateDetailsLabel(new Xamarin.Forms.Binding("PickupDateTime", stringFormat: "{0:d-MMM-yyyy HH:mm}"));
                // Long addresses are cut at the end so each stays on one line.
                Xamarin.Forms.Label RidePickupLabel = CreateDetailsLabel(new Xamarin.Forms.Binding("PickupLocation.Address", stringFormat: "From: {0}"));
                Xamarin.Forms.Label RideDropoffLabel = CreateDetailsLabel(new Xamarin.Forms.Binding("DropoffLocation.Address", stringFormat: "To: {0}"));
                Xamarin.Forms.StackLayout ButtonsRow = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.Button NotesButton = new Xamarin.Forms.Button();
                Xamarin.Forms.Button ChangeButton = new Xamarin.Forms.Button();
                Xamarin.Forms.Button CancelButton = new Xamarin.Forms.Button();

                // Looked up once and used as the source of all three button bindings.
                var page = root.FindByName<object>("This");

                RidePickupLabel.LineBreakMode = Xamarin.Forms.LineBreakMode.TailTruncation;
                RideDropoffLabel.LineBreakMode = Xamarin.Forms.LineBreakMode.TailTruncation;

                ButtonsRow.BackgroundColor = new Xamarin.Forms.Color(0.9490196108818054, 0.9490196108818054, 0.9490196108818054, 1.0);
                ButtonsRow.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                ButtonsRow.Orientation = Xamarin.Forms.StackOrientation.Horizontal;

                NotesButton.Text = "NOTES";
                // The commands are read from the page's view model, while "." passes the row's own
                // ride item as the parameter.
                NotesButton.SetBinding(Xamarin.Forms.Button.CommandProperty, new Xamarin.Forms.Binding("BindingContext.ShowNotesCommand", source: page));
                NotesButton.SetBinding(Xamarin.Forms.Button.CommandParameterProperty, ".");
                ChangeButton.Text = "CHANGE";
                ChangeButton.SetBinding(Xamarin.Forms.Button.CommandProperty, new Xamarin.Forms.Binding("BindingContext.ChangeUpcomingTripCommand", source: page));
                ChangeButton.SetBinding(Xamarin.Forms.Button.CommandParameterProperty, ".");
                CancelButton.Text = "CANCEL";
                CancelButton.SetBinding(Xamarin.Forms.Button.CommandProperty, new Xamarin.Forms.Binding("BindingContext.CancelUpcomingTripCommand", source: page));
                CancelButton.SetBinding(Xamarin.Forms.Button.CommandParameterProperty, ".");
                // The three buttons share one transparent style and split the row's width equally.
                foreach (var button in new[] { NotesButton, ChangeButton, CancelButton }) {
                    button.BackgroundColor = Xamarin.Forms.Color.Transparent;
                    button.FontFamily = (string)GetResource("Roboto-Regular");
                    button.FontSize = 13.0;
                    button.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                    button.TextColor = (Xamarin.Forms.Color)GetResource("BlueColor");
                    ButtonsRow.Children.Add(button);
                }

                // Passes touches through the canvas so the buttons under it get taps; the driver
                // picture sits at the top because three detail lines make the column taller.
                return CreateCell(true, CreateDetailsRow("EstimatedPrice", true, RideDateTimeLabel, RidePickupLabel, RideDropoffLabel), ButtonsRow);
            }
        }
    }
}
