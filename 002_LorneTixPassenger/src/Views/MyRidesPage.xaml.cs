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
        MyRidesPage This;
        Grid CompletedRidesGridCtrl;
        ListView CompletedRidesListViewCtrl;
        Grid UpcomingRidesGridCtrl;

        double _width;
        double _height;
        /// <summary>
        /// Keeps 1.0 when no display preference is stored, so image sizes stay in units.
        /// </summary>
        readonly double _density = 1.0;
        double _tripImageHeight;

        SKColor _boderColor;

        MyRidesPageViewModel ViewModel =>
            (MyRidesPageViewModel)BindingContext;

        public MyRidesPage()
        {
            InitializeComponent();

            var deviceDisplay = Preferences.Get("DeviceDisplay", string.Empty);

            if (!string.IsNullOrWhiteSpace(deviceDisplay))
            {
                // The stored value is "width;height;density", parsed with the invariant culture so
                // that "2.75" reads the same in every locale. If there are fewer than three parts,
                // the indexing throws here.
                var hwd = deviceDisplay.Split(';');

                _width = double.Parse(hwd[0], CultureInfo.InvariantCulture);
                _height = double.Parse(hwd[1], CultureInfo.InvariantCulture);
                _density = double.Parse(hwd[2], CultureInfo.InvariantCulture);
            }

            _tripImageHeight = (double)Resources["TripImageHeight"];
            _boderColor = ((Xamarin.Forms.Color)Resources["BorderColor"]).ToSKColor();

            // Image size depends on the grid's laid-out width, which is known only after layout.
            CompletedRidesGridCtrl.LayoutChanged += OnGridLayoutChanged;
        }

        void OnGridLayoutChanged(object sender, EventArgs e)
        {
            if (sender is Grid grid && ViewModel != null)
            {
                // Converts the grid's units into pixels for the map image: (360 - 16) * 2.5 = 860
                // wide.
                ViewModel.TripImageSize = new Size(
                    (grid.Width - CompletedRidesListViewCtrl.Margin.HorizontalThickness) * _density,
                    _tripImageHeight * _density);
            }
        }

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKCanvasView canvasView = (SKCanvasView)sender;
            SKImageInfo info = args.Info;

            // Canvas pixels per device-independent unit, for example 1050 / 350 = 3. It is used to
            // convert the 1-unit stroke and the 3-unit corner radii into pixels.
            double xKoefficient = info.Width / canvasView.Width;
            double yKoefficient = info.Height / canvasView.Height;

            SKCanvas canvas = args.Surface.Canvas;

            canvas.Clear();

            using (SKPaint borderPaint = new SKPaint
            {
                Color = _boderColor,
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                StrokeWidth = (float)ToPixels(1, xKoefficient)
            })
            {
                canvas.DrawRoundRect(
                    new SKRoundRect(
                        new SKRect(0f, 0f, info.Width, info.Height),
                        (float)ToPixels(3, xKoefficient),
                        (float)ToPixels(3, yKoefficient)),
                    borderPaint);
            }
        }

        /// <summary>
        /// Truncates toward zero, so a factor below 1 gives 0: ToPixels(1, 0.9) is 0, and
        /// ToPixels(3, 2.75) is 8, not 8.25.
        /// </summary>
        static int ToPixels(double value, double density) =>
            (int)(value * density);

        /// <summary>
        /// Builds the page in code; the page has no XAML.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            var grayColor = new global::Xamarin.Forms.Color(0.6196078658103943, 0.6196078658103943, 0.6196078658103943, 1.0);
            var underlineColor = new global::Xamarin.Forms.Color(0.42352941632270813, 0.772549033164978, 0.6274510025978088, 1.0);

            var rootGrid = new Grid();
            var navBarLayout = new StackLayout();
            var navBar = new NavBar();
            var tabView = new TabViewControl();
            var completedTab = new TabItem();
            var CompletedRidesGridCtrl = new Grid();
            var CompletedRidesListViewCtrl = new ListView(ListViewCachingStrategy.RecycleElement);
            var noCompletedRidesLayout = new StackLayout();
            var noCompletedRidesLabel = new Label();
            var carWaitingLabel = new Label();
            var upcomingTab = new TabItem();
            var UpcomingRidesGridCtrl = new Grid();
            var upcomingRidesListView = new ListView(ListViewCachingStrategy.RecycleElement);
            var noUpcomingRidesLayout = new StackLayout();
            var noUpcomingRidesLabel = new Label();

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
            Prism.Mvvm.ViewModelLocator.SetAutowireViewModel(this, (bool)true);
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

            var completedRideTemplate = new DataTemplate();
            var completedRideLoader = new CompletedRideTemplateLoader();
            completedRideLoader.parentValues = new object[] { completedRideTemplate, this };
            completedRideLoader.root = this;
            ((IDataTemplate)completedRideTemplate).LoadTemplate = new Func<object>(completedRideLoader.LoadDataTemplate);
            this.Resources.Add("CompletedRideTemplate", completedRideTemplate);

            var upcomingRideTemplate = new DataTemplate();
            var upcomingRideLoader = new UpcomingRideTemplateLoader();
            upcomingRideLoader.parentValues = new object[] { upcomingRideTemplate, this };
            upcomingRideLoader.root = this;
            ((IDataTemplate)upcomingRideTemplate).LoadTemplate = new Func<object>(upcomingRideLoader.LoadDataTemplate);
            this.Resources.Add("UpcomingRideTemplate", upcomingRideTemplate);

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

            completedTab.SetValue(TabItem.HeaderSelectionUnderlineColorProperty, underlineColor);
            completedTab.SetValue(TabItem.HeaderSelectionUnderlineThicknessProperty, 1.0);
            completedTab.HeaderTabTextFontFamily = (string)GetStaticResource("Roboto-Regular");
            completedTab.SetValue(TabItem.HeaderTabTextFontSizeProperty, 13.0);
            completedTab.SetValue(TabItem.HeaderTextProperty, "COMPLETED");
            completedTab.HeaderTextColor = (Color)GetStaticResource("BlackColor");

            CompletedRidesGridCtrl.HorizontalOptions = LayoutOptions.FillAndExpand;
            CompletedRidesGridCtrl.VerticalOptions = LayoutOptions.FillAndExpand;

            CompletedRidesListViewCtrl.Margin = new Thickness(8, 3, 8, 0);
            CompletedRidesListViewCtrl.HasUnevenRows = true;
            CompletedRidesListViewCtrl.IsPullToRefreshEnabled = true;
            CompletedRidesListViewCtrl.BackgroundColor = (Color)GetStaticResource("WhiteColor");
            CompletedRidesListViewCtrl.SetBinding(ListView.IsRefreshingProperty, "IsCompletedRidesBusy");
            CompletedRidesListViewCtrl.SetBinding(VisualElement.IsVisibleProperty, "HasCompletedRides");
            CompletedRidesListViewCtrl.ItemTemplate = (DataTemplate)GetStaticResource("CompletedRideTemplate");
            CompletedRidesListViewCtrl.SetBinding(ListView.ItemsSourceProperty, "CompletedRides");
            CompletedRidesListViewCtrl.SetBinding(ListView.RefreshCommandProperty, "RefreshCompletedRidesCommand");
            CompletedRidesListViewCtrl.SelectionMode = ListViewSelectionMode.None;
            CompletedRidesListViewCtrl.SeparatorVisibility = SeparatorVisibility.None;
            var infiniteScrollBehavior = new InfiniteScrollBehavior();
            infiniteScrollBehavior.SetBinding(InfiniteScrollBehavior.IsLoadingMoreProperty, "IsCompletedRidesBusy");
            CompletedRidesListViewCtrl.Behaviors.Add(infiniteScrollBehavior);
            var rideTappedBehavior = new EventToCommandBehavior();
            rideTappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "CompletedRideTappedCommand");
            rideTappedBehavior.SetValue(EventToCommandBehavior.EventArgsParameterPathProperty, "Item");
            rideTappedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ItemTapped");
            CompletedRidesListViewCtrl.Behaviors.Add(rideTappedBehavior);
            CompletedRidesGridCtrl.Children.Add(CompletedRidesListViewCtrl);

            noCompletedRidesLayout.HorizontalOptions = LayoutOptions.Center;
            noCompletedRidesLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasCompletedRides", converter: (IValueConverter)GetStaticResource("NotConverter")));
            noCompletedRidesLayout.VerticalOptions = LayoutOptions.Center;

            noCompletedRidesLabel.FontFamily = (string)GetStaticResource("Roboto-Regular");
            noCompletedRidesLabel.FontSize = 14;
            noCompletedRidesLabel.HorizontalTextAlignment = TextAlignment.Center;
            noCompletedRidesLabel.Text = "You have not completed any rides yet!";
            noCompletedRidesLabel.TextColor = grayColor;
            noCompletedRidesLayout.Children.Add(noCompletedRidesLabel);

            carWaitingLabel.FontFamily = (string)GetStaticResource("Roboto-Regular");
            carWaitingLabel.FontSize = 14;
            carWaitingLabel.HorizontalTextAlignment = TextAlignment.Center;
            carWaitingLabel.Text = "A high - end car is waiting...";
            carWaitingLabel.TextColor = grayColor;
            noCompletedRidesLayout.Children.Add(carWaitingLabel);
            CompletedRidesGridCtrl.Children.Add(noCompletedRidesLayout);

            completedTab.SetValue(TabItem.ContentProperty, CompletedRidesGridCtrl);
            ((Collection<TabItem>)tabView.GetValue(TabViewControl.ItemSourceProperty)).Add(completedTab);

            upcomingTab.SetValue(TabItem.HeaderSelectionUnderlineColorProperty, underlineColor);
            upcomingTab.SetValue(TabItem.HeaderSelectionUnderlineThicknessProperty, 1.0);
            upcomingTab.HeaderTabTextFontFamily = (string)GetStaticResource("Roboto-Regular");
            upcomingTab.SetValue(TabItem.HeaderTabTextFontSizeProperty, 13.0);
            upcomingTab.SetValue(TabItem.HeaderTextProperty, "UPCOMING");
            upcomingTab.HeaderTextColor = (Color)GetStaticResource("BlackColor");

            UpcomingRidesGridCtrl.HorizontalOptions = LayoutOptions.FillAndExpand;
            UpcomingRidesGridCtrl.VerticalOptions = LayoutOptions.FillAndExpand;

            upcomingRidesListView.Margin = new Thickness(8, 3, 8, 0);
            upcomingRidesListView.HasUnevenRows = true;
            upcomingRidesListView.IsPullToRefreshEnabled = true;
            upcomingRidesListView.BackgroundColor = (Color)GetStaticResource("WhiteColor");
            upcomingRidesListView.SetBinding(ListView.IsRefreshingProperty, "IsUpcomingRidesBusy");
            upcomingRidesListView.SetBinding(VisualElement.IsVisibleProperty, "HasUpcomingRides");
            upcomingRidesListView.ItemTemplate = (DataTemplate)GetStaticResource("UpcomingRideTemplate");
            upcomingRidesListView.SetBinding(ListView.ItemsSourceProperty, "UpcomingRides");
            upcomingRidesListView.SetBinding(ListView.RefreshCommandProperty, "RefreshUpcomingRidesCommand");
            upcomingRidesListView.SelectionMode = ListViewSelectionMode.None;
            upcomingRidesListView.SeparatorVisibility = SeparatorVisibility.None;
            UpcomingRidesGridCtrl.Children.Add(upcomingRidesListView);

            noUpcomingRidesLayout.HorizontalOptions = LayoutOptions.Center;
            noUpcomingRidesLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasUpcomingRides", converter: (IValueConverter)GetStaticResource("NotConverter")));
            noUpcomingRidesLayout.VerticalOptions = LayoutOptions.Center;

            noUpcomingRidesLabel.FontFamily = (string)GetStaticResource("Roboto-Regular");
            noUpcomingRidesLabel.FontSize = 14;
            noUpcomingRidesLabel.HorizontalTextAlignment = TextAlignment.Center;
            noUpcomingRidesLabel.Text = "You have no upcoming rides.";
            noUpcomingRidesLabel.TextColor = grayColor;
            noUpcomingRidesLayout.Children.Add(noUpcomingRidesLabel);
            UpcomingRidesGridCtrl.Children.Add(noUpcomingRidesLayout);

            upcomingTab.SetValue(TabItem.ContentProperty, UpcomingRidesGridCtrl);
            ((Collection<TabItem>)tabView.GetValue(TabViewControl.ItemSourceProperty)).Add(upcomingTab);

            rootGrid.Children.Add(tabView);
            this.Content = rootGrid;
        }

        /// <summary>
        /// Page resources win over application resources; a key missing from both throws from the
        /// application dictionary lookup.
        /// </summary>
        private object GetStaticResource(string key) {
            if (this.Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private sealed partial class CompletedRideTemplateLoader {

            internal object[] parentValues;

            internal MyRidesPage root;

            internal object LoadDataTemplate() {
                Xamarin.Forms.ViewCell TripViewTemplate = new Xamarin.Forms.ViewCell();
                Xamarin.Forms.Frame TripsHolderFrame = new Xamarin.Forms.Frame();
                Xamarin.Forms.Grid grid = new Xamarin.Forms.Grid();
                Xamarin.Forms.StackLayout DataContent = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.Grid TripImageCell = new Xamarin.Forms.Grid();
                FFImageLoading.Forms.CachedImage TripImageCtrl = new FFImageLoading.Forms.CachedImage();
                Xamarin.Forms.ActivityIndicator TripImageLoader = new Xamarin.Forms.ActivityIndicator();
                Xamarin.Forms.Grid RideDetailsCell = new Xamarin.Forms.Grid();
                Xamarin.Forms.StackLayout RowBackgrounds = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.BoxView TopRowHeight = new Xamarin.Forms.BoxView();
                Xamarin.Forms.BoxView BottomRowHeight = new Xamarin.Forms.BoxView();
                Xamarin.Forms.StackLayout RideDetailsRow = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.Frame RideDriverImgHolder = new Xamarin.Forms.Frame();
                FFImageLoading.Forms.CachedImage RideDriverImg = new FFImageLoading.Forms.CachedImage();
                Xamarin.Forms.StackLayout SourceDestCol = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.StackLayout SourceDestSubRowDriver = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.Label RideDriverName = new Xamarin.Forms.Label();
                Xamarin.Forms.Label RidePrice = new Xamarin.Forms.Label();
                Xamarin.Forms.StackLayout SourceDestSubRow = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.Label RideCarTypeLabel = new Xamarin.Forms.Label();
                Xamarin.Forms.Label RideDateTimeLabel = new Xamarin.Forms.Label();
                Xamarin.Forms.StackLayout DevInfo = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.StackLayout DevInfoRow = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.Label RideIdLabel = new Xamarin.Forms.Label();
                Xamarin.Forms.Label RideStatusText = new Xamarin.Forms.Label();
                SkiaSharp.Views.Forms.SKCanvasView CustomHeaderSurface = new SkiaSharp.Views.Forms.SKCanvasView();

                Xamarin.Forms.Internals.NameScope nameScope = new Xamarin.Forms.Internals.NameScope();
                Xamarin.Forms.Internals.NameScope.SetNameScope(TripViewTemplate, nameScope);
                ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("TripImageCtrl", TripImageCtrl);
                if (TripImageCtrl.StyleId == null) {
                    TripImageCtrl.StyleId = "TripImageCtrl";
                }

                TripsHolderFrame.Margin = new Xamarin.Forms.Thickness(0, 6);
                TripsHolderFrame.BorderColor = (Xamarin.Forms.Color)(Xamarin.Forms.OnPlatform<Xamarin.Forms.Color>)GetResource("FrameBorderColor");
                TripsHolderFrame.CornerRadius = 3f;
                TripsHolderFrame.IsClippedToBounds = true;

                grid.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;

                DataContent.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                DataContent.Orientation = Xamarin.Forms.StackOrientation.Vertical;

                TripImageCell.HeightRequest = (double)GetResource("TripImageHeight");
                TripImageCell.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                TripImageCell.VerticalOptions = Xamarin.Forms.LayoutOptions.StartAndExpand;

                TripImageCtrl.Aspect = Xamarin.Forms.Aspect.AspectFit;
                TripImageCtrl.HeightRequest = (double)GetResource("TripImageHeight");
                TripImageCtrl.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                TripImageCtrl.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "RideImageSource");
                TripImageCtrl.VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                TripImageCell.Children.Add(TripImageCtrl);

                TripImageLoader.BindingContext = TripImageCtrl;
                TripImageLoader.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                TripImageLoader.SetBinding(Xamarin.Forms.ActivityIndicator.IsRunningProperty, "IsLoading");
                TripImageLoader.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "IsLoading");
                TripImageLoader.VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
                TripImageCell.Children.Add(TripImageLoader);
                DataContent.Children.Add(TripImageCell);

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

                RideDetailsRow.Padding = new Xamarin.Forms.Thickness(4.0, 4.0);
                RideDetailsRow.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                RideDetailsRow.Orientation = Xamarin.Forms.StackOrientation.Horizontal;
                RideDetailsRow.VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;

                RideDriverImgHolder.Margin = new Xamarin.Forms.Thickness(10.0, 0.0);
                RideDriverImgHolder.BackgroundColor = new Xamarin.Forms.Color(0.9490196108818054, 0.9490196108818054, 0.9490196108818054, 1.0);
                RideDriverImgHolder.CornerRadius = 27f;
                RideDriverImgHolder.HasShadow = false;
                RideDriverImgHolder.HeightRequest = 54.0;
                RideDriverImgHolder.WidthRequest = 54.0;

                RideDriverImg.Aspect = Xamarin.Forms.Aspect.AspectFit;
                RideDriverImg.CacheType = FFImageLoading.Cache.CacheType.Memory;
                RideDriverImg.DownsampleToViewSize = true;
                RideDriverImg.ErrorPlaceholder = (Xamarin.Forms.ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("client_default_avatar.png");
                RideDriverImg.HeightRequest = 50.0;
                RideDriverImg.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                RideDriverImg.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "DriverImageUrl");
                RideDriverImg.VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
                RideDriverImg.WidthRequest = 50.0;
                RideDriverImg.Transformations.Add(new FFImageLoading.Transformations.CircleTransformation());
                RideDriverImgHolder.Content = RideDriverImg;
                RideDetailsRow.Children.Add(RideDriverImgHolder);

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
                RidePrice.HorizontalOptions = Xamarin.Forms.LayoutOptions.EndAndExpand;
                RidePrice.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End;
                RidePrice.SetBinding(Xamarin.Forms.Label.TextProperty, new Xamarin.Forms.Binding("Price", stringFormat: "€{0:F2}"));
                RidePrice.TextColor = (Xamarin.Forms.Color)GetResource("BlackColor");
                RidePrice.VerticalOptions = Xamarin.Forms.LayoutOptions.End;
                SourceDestSubRowDriver.Children.Add(RidePrice);
                SourceDestCol.Children.Add(SourceDestSubRowDriver);

                SourceDestSubRow.HeightRequest = 24.0;
                SourceDestSubRow.Orientation = Xamarin.Forms.StackOrientation.Horizontal;

                RideCarTypeLabel.FontFamily = (string)GetResource("Roboto-Regular");
                RideCarTypeLabel.FontSize = 13.0;
                RideCarTypeLabel.HorizontalOptions = Xamarin.Forms.LayoutOptions.StartAndExpand;
                RideCarTypeLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "DriverCarType");
                RideCarTypeLabel.TextColor = (Xamarin.Forms.Color)GetResource("BlackColor");
                RideCarTypeLabel.VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
                SourceDestSubRow.Children.Add(RideCarTypeLabel);

                RideDateTimeLabel.FontFamily = (string)GetResource("Roboto-Regular");
                RideDateTimeLabel.FontSize = 13.0;
                RideDateTimeLabel.HorizontalOptions = Xamarin.Forms.LayoutOptions.EndAndExpand;
                RideDateTimeLabel.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End;
                RideDateTimeLabel.SetBinding(Xamarin.Forms.Label.TextProperty, new Xamarin.Forms.Binding("DateTime", stringFormat: "{0:d-MMM-yyyy}"));
                RideDateTimeLabel.TextColor = (Xamarin.Forms.Color)GetResource("BlackColor");
                RideDateTimeLabel.VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
                SourceDestSubRow.Children.Add(RideDateTimeLabel);
                SourceDestCol.Children.Add(SourceDestSubRow);
                RideDetailsRow.Children.Add(SourceDestCol);
                RideDetailsCell.Children.Add(RideDetailsRow);
                DataContent.Children.Add(RideDetailsCell);

                DevInfo.BackgroundColor = Xamarin.Forms.Color.CadetBlue;
                DevInfo.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, new Xamarin.Forms.Binding("BindingContext.IsDevEnv", source: root.FindByName<object>("This")));
                DevInfo.Orientation = Xamarin.Forms.StackOrientation.Vertical;

                DevInfoRow.Orientation = Xamarin.Forms.StackOrientation.Horizontal;
                DevInfoRow.Spacing = 5.0;

                RideIdLabel.FontFamily = (string)GetResource("Roboto-Light");
                RideIdLabel.FontSize = 10.0;
                RideIdLabel.SetBinding(Xamarin.Forms.Label.TextProperty, new Xamarin.Forms.Binding("Id", stringFormat: "Id: {0}"));
                DevInfoRow.Children.Add(RideIdLabel);

                RideStatusText.FontFamily = (string)GetResource("Roboto-Light");
                RideStatusText.FontSize = 10.0;
                RideStatusText.SetBinding(Xamarin.Forms.Label.TextProperty, new Xamarin.Forms.Binding("Status", stringFormat: "Status: {0}"));
                DevInfoRow.Children.Add(RideStatusText);
                DevInfo.Children.Add(DevInfoRow);
                DataContent.Children.Add(DevInfo);
                grid.Children.Add(DataContent);

                CustomHeaderSurface.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                CustomHeaderSurface.IsVisible = Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android;
                CustomHeaderSurface.PaintSurface += new System.EventHandler<SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs>(root.OnCanvasViewPaintSurface);
                CustomHeaderSurface.VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                grid.Children.Add(CustomHeaderSurface);

                TripsHolderFrame.Content = grid;
                TripViewTemplate.View = TripsHolderFrame;
                return TripViewTemplate;
            }

            private object GetResource(string key) {
                object value;
                if (root.Resources != null && root.Resources.TryGetValue(key, out value)) {
                    return value;
                }
                return Xamarin.Forms.Application.Current.Resources[key];
            }
        }

        /// <summary>
        /// Row of an upcoming ride: the route map, the driver, the estimated price, the pickup time
        /// and addresses, and the notes, change and cancel buttons of the page's view model.
        /// </summary>
        private sealed partial class UpcomingRideTemplateLoader {

            internal object[] parentValues;

            internal MyRidesPage root;

            internal object LoadDataTemplate() {
                Xamarin.Forms.ViewCell TripViewTemplate = new Xamarin.Forms.ViewCell();
                Xamarin.Forms.Frame TripsHolderFrame = new Xamarin.Forms.Frame();
                Xamarin.Forms.Grid grid = new Xamarin.Forms.Grid();
                Xamarin.Forms.StackLayout DataContent = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.Grid TripImageCell = new Xamarin.Forms.Grid();
                FFImageLoading.Forms.CachedImage TripImageCtrl = new FFImageLoading.Forms.CachedImage();
                Xamarin.Forms.ActivityIndicator TripImageLoader = new Xamarin.Forms.ActivityIndicator();
                Xamarin.Forms.StackLayout RideDetailsRow = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.Frame RideDriverImgHolder = new Xamarin.Forms.Frame();
                FFImageLoading.Forms.CachedImage RideDriverImg = new FFImageLoading.Forms.CachedImage();
                Xamarin.Forms.StackLayout SourceDestCol = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.StackLayout SourceDestSubRowDriver = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.Label RideDriverName = new Xamarin.Forms.Label();
                Xamarin.Forms.Label RidePrice = new Xamarin.Forms.Label();
                Xamarin.Forms.Label RideDateTimeLabel = new Xamarin.Forms.Label();
                Xamarin.Forms.Label RidePickupLabel = new Xamarin.Forms.Label();
                Xamarin.Forms.Label RideDropoffLabel = new Xamarin.Forms.Label();
                Xamarin.Forms.StackLayout ButtonsRow = new Xamarin.Forms.StackLayout();
                Xamarin.Forms.Button NotesButton = new Xamarin.Forms.Button();
                Xamarin.Forms.Button ChangeButton = new Xamarin.Forms.Button();
                Xamarin.Forms.Button CancelButton = new Xamarin.Forms.Button();
                SkiaSharp.Views.Forms.SKCanvasView CustomHeaderSurface = new SkiaSharp.Views.Forms.SKCanvasView();

                Xamarin.Forms.Internals.NameScope nameScope = new Xamarin.Forms.Internals.NameScope();
                Xamarin.Forms.Internals.NameScope.SetNameScope(TripViewTemplate, nameScope);
                ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("TripImageCtrl", TripImageCtrl);
                if (TripImageCtrl.StyleId == null) {
                    TripImageCtrl.StyleId = "TripImageCtrl";
                }

                var page = root.FindByName<object>("This");

                TripsHolderFrame.Margin = new Xamarin.Forms.Thickness(0, 6);
                TripsHolderFrame.BorderColor = (Xamarin.Forms.Color)(Xamarin.Forms.OnPlatform<Xamarin.Forms.Color>)GetResource("FrameBorderColor");
                TripsHolderFrame.CornerRadius = 3f;
                TripsHolderFrame.IsClippedToBounds = true;

                grid.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;

                DataContent.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                DataContent.Orientation = Xamarin.Forms.StackOrientation.Vertical;

                TripImageCell.HeightRequest = (double)GetResource("TripImageHeight");
                TripImageCell.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                TripImageCell.VerticalOptions = Xamarin.Forms.LayoutOptions.StartAndExpand;

                TripImageCtrl.Aspect = Xamarin.Forms.Aspect.AspectFit;
                TripImageCtrl.HeightRequest = (double)GetResource("TripImageHeight");
                TripImageCtrl.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                TripImageCtrl.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "RideImageSource");
                TripImageCtrl.VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                TripImageCell.Children.Add(TripImageCtrl);

                TripImageLoader.BindingContext = TripImageCtrl;
                TripImageLoader.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                TripImageLoader.SetBinding(Xamarin.Forms.ActivityIndicator.IsRunningProperty, "IsLoading");
                TripImageLoader.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "IsLoading");
                TripImageLoader.VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
                TripImageCell.Children.Add(TripImageLoader);
                DataContent.Children.Add(TripImageCell);

                RideDetailsRow.Padding = new Xamarin.Forms.Thickness(4.0, 4.0);
                RideDetailsRow.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                RideDetailsRow.Orientation = Xamarin.Forms.StackOrientation.Horizontal;

                RideDriverImgHolder.Margin = new Xamarin.Forms.Thickness(10.0, 0.0);
                RideDriverImgHolder.BackgroundColor = new Xamarin.Forms.Color(0.9490196108818054, 0.9490196108818054, 0.9490196108818054, 1.0);
                RideDriverImgHolder.CornerRadius = 27f;
                RideDriverImgHolder.HasShadow = false;
                RideDriverImgHolder.HeightRequest = 54.0;
                RideDriverImgHolder.WidthRequest = 54.0;
                RideDriverImgHolder.VerticalOptions = Xamarin.Forms.LayoutOptions.Start;

                RideDriverImg.Aspect = Xamarin.Forms.Aspect.AspectFit;
                RideDriverImg.CacheType = FFImageLoading.Cache.CacheType.Memory;
                RideDriverImg.DownsampleToViewSize = true;
                RideDriverImg.ErrorPlaceholder = (Xamarin.Forms.ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("client_default_avatar.png");
                RideDriverImg.HeightRequest = 50.0;
                RideDriverImg.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                RideDriverImg.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "DriverImageUrl");
                RideDriverImg.VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
                RideDriverImg.WidthRequest = 50.0;
                RideDriverImg.Transformations.Add(new FFImageLoading.Transformations.CircleTransformation());
                RideDriverImgHolder.Content = RideDriverImg;
                RideDetailsRow.Children.Add(RideDriverImgHolder);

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
                RidePrice.HorizontalOptions = Xamarin.Forms.LayoutOptions.EndAndExpand;
                RidePrice.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End;
                RidePrice.SetBinding(Xamarin.Forms.Label.TextProperty, new Xamarin.Forms.Binding("EstimatedPrice", stringFormat: "€{0:F2}"));
                RidePrice.TextColor = (Xamarin.Forms.Color)GetResource("BlackColor");
                RidePrice.VerticalOptions = Xamarin.Forms.LayoutOptions.End;
                SourceDestSubRowDriver.Children.Add(RidePrice);
                SourceDestCol.Children.Add(SourceDestSubRowDriver);

                RideDateTimeLabel.FontFamily = (string)GetResource("Roboto-Regular");
                RideDateTimeLabel.FontSize = 13.0;
                RideDateTimeLabel.SetBinding(Xamarin.Forms.Label.TextProperty, new Xamarin.Forms.Binding("PickupDateTime", stringFormat: "{0:d-MMM-yyyy HH:mm}"));
                RideDateTimeLabel.TextColor = (Xamarin.Forms.Color)GetResource("BlackColor");
                SourceDestCol.Children.Add(RideDateTimeLabel);

                RidePickupLabel.FontFamily = (string)GetResource("Roboto-Regular");
                RidePickupLabel.FontSize = 13.0;
                RidePickupLabel.LineBreakMode = Xamarin.Forms.LineBreakMode.TailTruncation;
                RidePickupLabel.SetBinding(Xamarin.Forms.Label.TextProperty, new Xamarin.Forms.Binding("PickupLocation.Address", stringFormat: "From: {0}"));
                RidePickupLabel.TextColor = (Xamarin.Forms.Color)GetResource("BlackColor");
                SourceDestCol.Children.Add(RidePickupLabel);

                RideDropoffLabel.FontFamily = (string)GetResource("Roboto-Regular");
                RideDropoffLabel.FontSize = 13.0;
                RideDropoffLabel.LineBreakMode = Xamarin.Forms.LineBreakMode.TailTruncation;
                RideDropoffLabel.SetBinding(Xamarin.Forms.Label.TextProperty, new Xamarin.Forms.Binding("DropoffLocation.Address", stringFormat: "To: {0}"));
                RideDropoffLabel.TextColor = (Xamarin.Forms.Color)GetResource("BlackColor");
                SourceDestCol.Children.Add(RideDropoffLabel);
                RideDetailsRow.Children.Add(SourceDestCol);
                DataContent.Children.Add(RideDetailsRow);

                ButtonsRow.BackgroundColor = new Xamarin.Forms.Color(0.9490196108818054, 0.9490196108818054, 0.9490196108818054, 1.0);
                ButtonsRow.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                ButtonsRow.Orientation = Xamarin.Forms.StackOrientation.Horizontal;

                NotesButton.Text = "NOTES";
                NotesButton.SetBinding(Xamarin.Forms.Button.CommandProperty, new Xamarin.Forms.Binding("BindingContext.ShowNotesCommand", source: page));
                NotesButton.SetBinding(Xamarin.Forms.Button.CommandParameterProperty, ".");
                ChangeButton.Text = "CHANGE";
                ChangeButton.SetBinding(Xamarin.Forms.Button.CommandProperty, new Xamarin.Forms.Binding("BindingContext.ChangeUpcomingTripCommand", source: page));
                ChangeButton.SetBinding(Xamarin.Forms.Button.CommandParameterProperty, ".");
                CancelButton.Text = "CANCEL";
                CancelButton.SetBinding(Xamarin.Forms.Button.CommandProperty, new Xamarin.Forms.Binding("BindingContext.CancelUpcomingTripCommand", source: page));
                CancelButton.SetBinding(Xamarin.Forms.Button.CommandParameterProperty, ".");
                foreach (var button in new[] { NotesButton, ChangeButton, CancelButton }) {
                    button.BackgroundColor = Xamarin.Forms.Color.Transparent;
                    button.FontFamily = (string)GetResource("Roboto-Regular");
                    button.FontSize = 13.0;
                    button.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                    button.TextColor = (Xamarin.Forms.Color)GetResource("BlueColor");
                    ButtonsRow.Children.Add(button);
                }
                DataContent.Children.Add(ButtonsRow);
                grid.Children.Add(DataContent);

                CustomHeaderSurface.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                CustomHeaderSurface.InputTransparent = true;
                CustomHeaderSurface.IsVisible = Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android;
                CustomHeaderSurface.PaintSurface += new System.EventHandler<SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs>(root.OnCanvasViewPaintSurface);
                CustomHeaderSurface.VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                grid.Children.Add(CustomHeaderSurface);

                TripsHolderFrame.Content = grid;
                TripViewTemplate.View = TripsHolderFrame;
                return TripViewTemplate;
            }

            private object GetResource(string key) {
                object value;
                if (root.Resources != null && root.Resources.TryGetValue(key, out value)) {
                    return value;
                }
                return Xamarin.Forms.Application.Current.Resources[key];
            }
        }
    }
}
