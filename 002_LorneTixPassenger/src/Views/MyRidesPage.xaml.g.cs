namespace LorneTix.Passenger.Views {
    using System;
    using Xamarin.Forms;

    public partial class MyRidesPage : Xamarin.Forms.ContentPage {

        private sealed partial class dt {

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
                TripsHolderFrame.BorderColor = (Xamarin.Forms.Color)GetResource("FrameBorderColor");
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
    }
}
