using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Runtime.CompilerServices;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Navigation.Xaml;
using SkiaSharp.Views.Forms;
using Xamarin.Forms.GoogleMaps;
using LorneTix.Passenger.Behaviors.InfiniteScroll;
using LorneTix.Passenger.Controls;
using LorneTix.Passenger.Controls.TabView;
using Prism.Behaviors;

namespace LorneTix.Passenger.Views {
    public partial class MyRidesPage : global::Xamarin.Forms.ContentPage {
        /// <summary>
        /// Builds the page in code unless a XAML resource or file provider is registered for it, in
        /// which case the runtime loader runs instead and everything below is skipped.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            if (global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery {
                AssemblyName = typeof(global::LorneTix.Passenger.Views.MyRidesPage).GetTypeInfo().Assembly.GetName(),
                ResourcePath = "Views/MyRidesPage.xaml"
            })) {
                __InitComponentRuntime();
                return;
            }
            if (Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(GetType()) != null) {
                __InitComponentRuntime();
                return;
            }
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
            navBarLayout.SetBinding(Layout.PaddingProperty, "MenuPadding");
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
    }
}
