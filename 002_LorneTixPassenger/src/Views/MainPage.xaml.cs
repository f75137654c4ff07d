/*
 * Code-behind for the main map page, which stacks header, content and footer rows over a Google
 * map and keeps the map's padding and GoogleHiderCtrl aligned with the rows' measured heights. The
 * constructor styles the map from an embedded JSON resource, routes pin and map clicks to the view
 * model, hands it the page and map, then calls Initialize. Each grid layout change reads the row
 * heights, moves the where-to panel's target height from the content row to the footer when that
 * panel is visible, reports the heights and runs queued actions. OnAppearing applies safe-area
 * insets and starts a reveal in which a growing hole is cut from a white SkiaSharp cover.
 */
namespace LorneTix.Passenger.Views
{
	using System;
	using System.Collections.Concurrent;
	using System.Threading.Tasks;
	// @formatter:off
	using System.Reflection;
	using LorneTix.Passenger.ViewModels;
	using LorneTix.Passenger.ViewModels.Base;
	using Xamarin.Essentials;
	using Prism.Common;
	using Xamarin.Forms;
	using Xamarin.Forms.GoogleMaps;
	using Xamarin.Forms.PlatformConfiguration;
	using Xamarin.Forms.Xaml;

	using SkiaSharp.Views.Forms;
	using System.IO;
	using SkiaSharp;
	using LorneTix.Passenger.Controls;

	// @formatter:on

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPage
	{
		private readonly Animation _animation;
		/// <summary>
		/// Queued actions run on the main thread after the next grid layout change, and the queue
		/// is emptied each time.
		/// </summary>
		private readonly ConcurrentQueue<Action> _actions = new ConcurrentQueue<Action>();
		private const double DefaultHeight = 110;
		/// <summary>
		/// Height moved from the content row into the footer. With a 600 content row and the
		/// default 110, content becomes 490 and the footer grows by 110.
		/// </summary>
		private double _targetHeight = DefaultHeight;

		/// <summary>
		/// Reveal progress from 0 to 1, set by FadeIn and read when painting.
		/// </summary>
		float _t;
		bool _animationEnded;
		/// <summary>
		/// Until FadeIn sets this, no hole is cut and the whole canvas is painted white.
		/// </summary>
		bool _isRunning = false;
		/// <summary>
		/// The cast throws if BindingContext holds another type.
		/// </summary>
		MainPageViewModel _viewModel => (MainPageViewModel)BindingContext;

		public Thickness Inset { get; private set; }

		public bool IsShown { get; set; }

		public MainPage()
		{
			this.InitializeComponent();

			MapCtrl.UiSettings.ZoomControlsEnabled = false;
			MapCtrl.UiSettings.MyLocationButtonEnabled = false;

			// @formatter:off
			using (var stream = typeof(MainPageViewModel).GetTypeInfo().Assembly.GetManifestResourceStream("LorneTix.Passenger.Resources.map_style.json"))
				using (var reader = new System.IO.StreamReader(stream))
					MapCtrl.MapStyle = MapStyle.FromJson(reader.ReadToEnd());
			// @formatter:on

			TheGrid.LayoutChanged += TheGrid_LayoutChanged;

			// The map is wired only when a binding context exists after InitializeComponent.
			if (_viewModel != null)
			{
				_viewModel.Page = this;
				_viewModel.Map = MapCtrl;
				_viewModel.Map.PinClicked += async (sender, args) =>
				{
					await _viewModel.HandlePinClicked(args);
					args.Handled = true;
				};

				_viewModel.Map.MapClicked += (sender, args) =>
				{
					// In the drop-off state a tap only hides that state's quick links. In any
					// other state it collapses them to the default height.
					if (_viewModel.UIState == OrderDropOffPageState.Instance)
					{
						((OrderDropOffPageState)_viewModel.UIState).HideQuickLinks();
						return;
					}

					SetQuickLinksHeight(false);
				};
				_viewModel.Initialize();
			}

			_animation = new Animation(v =>
			{
			}, 0, 360);
		}

		public bool Contains(View view) => TheGrid.Children.Contains(view);

		public void AddHeader(View view) => TheGrid.Children.Add(view, 0, 0);

		public void AddContent(View view) => TheGrid.Children.Add(view, 0, 1);

		public void AddFooter(View view) => TheGrid.Children.Add(view, 0, 2);

		public void Remove(View view) => TheGrid.Children.Remove(view);

		public void AddOverlay(View view) => OuterGridCtrl.Children.Add(view);

		public void RemoveOverlay(View view) => OuterGridCtrl.Children.Remove(view);

		public void StartAnimation()
		{
		}

		public void Show()
		{
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			ViewModelBase.PageInsets = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(base.On<iOS>());
			Inset = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(base.On<iOS>());
			// Lifts the outer grid by the bottom inset so the rows clear it.
			OuterGridCtrl.Margin = new Thickness(0, 0, 0, Inset.Bottom);

			_viewModel.OnAppearing();

			FadeIn();
		}

		void TheGrid_LayoutChanged(object sender, EventArgs e)
		{
			var ctx = GetGridRowHeights();

			if (_viewModel?.IsWhereToVisible ?? false)
			{
				ctx = new LayoutContext(ctx.HeaderHeight, ctx.ContentHeight - _targetHeight, ctx.FooterHeight + _targetHeight);
			}

			MapCtrl.Padding = new Thickness(0, ctx.HeaderHeight, 0, ctx.FooterHeight);
			// Places GoogleHiderCtrl's bottom edge on the content row's bottom: header 80, content
			// 490, hider 30 gives a top margin of 540.
			GoogleHiderCtrl.Margin = new Thickness(0, ctx.HeaderHeight + ctx.ContentHeight - GoogleHiderCtrl.HeightRequest, 0, 0);

			// The content row is zero before the first real layout pass, and less than zero once
			// the where-to panel's height is taken from it. The view model is told only once real
			// heights exist.
			if (ctx.ContentHeight > Double.Epsilon)
			{
				_viewModel?.OnLayoutChanged(ctx);
			}

			while (_actions.TryDequeue(out var action))
			{
				Device.BeginInvokeOnMainThread(() => { action(); });
			}
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true consumes the press, so back is blocked whenever Prism reports that
			// navigation is refused.
			return !PageUtilities.CanNavigate(this, new Prism.Navigation.NavigationParameters { { "__BackButtonPressed", true } });
		}

		private void CollapseAllMenus()
		{
			Task.Factory.StartNew(async () =>
			{
				await Task.Delay(200);
				Device.BeginInvokeOnMainThread(() =>
				{
				});
			});
		}

		private LayoutContext GetGridRowHeights()
		{
			// @formatter:off
			var actualHeightPropInfo = typeof(RowDefinition).GetProperty("ActualHeight", BindingFlags.NonPublic | BindingFlags.Instance);
			// RowDefinition has no public ActualHeight, so the non-public property is read. The
			// grid must have three rows.
			if(actualHeightPropInfo == null)
				throw new NullReferenceException("ActualHeight not found.");

			return new LayoutContext((double)actualHeightPropInfo.GetValue(TheGrid.RowDefinitions[0]),
			                         (double)actualHeightPropInfo.GetValue(TheGrid.RowDefinitions[1]),
			                         (double)actualHeightPropInfo.GetValue(TheGrid.RowDefinitions[2]));
			// @formatter:on
		}

		public void SetQuickLinksHeight(bool full)
		{
			// IsShown changes only when the posted action runs, so calls made before that still
			// pass this check.
			if (IsShown == full)
				return;

			var ctx = GetGridRowHeights(); 
			_targetHeight = full ? ctx.ContentHeight / 2 : DefaultHeight;
			// For example, a 600 content row and a 60 WhereToControl give 300 − 60 = 240 when
			// full, and 110 − 60 = 50 when collapsed.
			var quickLinksHeight = _targetHeight - WhereToControl.HeightRequest;
			// Unlike the layout handler, this shift ignores IsWhereToVisible.
			ctx = new LayoutContext(ctx.HeaderHeight, ctx.ContentHeight - _targetHeight, ctx.FooterHeight + _targetHeight);			
			
			MainThread.BeginInvokeOnMainThread(() =>
			{
				MapCtrl.Padding = new Thickness(0, ctx.HeaderHeight, 0, ctx.FooterHeight);
				GoogleHiderCtrl.Margin = new Thickness(0, ctx.HeaderHeight + ctx.ContentHeight - GoogleHiderCtrl.HeightRequest, 0, 0);
				_viewModel.QuickLinksHeight = quickLinksHeight;
				IsShown = full;
			});
		}

		private void CanvasViewCtrl_OnPaintSurface(object sender, SKPaintSurfaceEventArgs args)
		{
			if (_animationEnded)
				return;

			SKImageInfo info = args.Info;
			SKSurface surface = args.Surface;
			SKCanvas canvas = surface.Canvas;

			canvas.Clear();

			float cx = info.Width / 2f;
			float cy = info.Height / 2f;

			// Scales the half-diagonal so the circle reaches the corners at _t = 1. A 600×800
			// surface gives a radius of 500.
			var radius = (float)(_t * Math.Sqrt(cx * cx + cy * cy));
			using (var paint = new SKPaint())
			{
				paint.IsAntialias = true;
				paint.Style = SKPaintStyle.Fill;
				paint.Color = Color.White.ToSKColor();

				if (_isRunning)
				{
					using var path = new SKPath();
					path.AddCircle(cx, cy, radius);
					// The Difference clip keeps the circle out of the white fill, which reveals
					// the page beneath.
					canvas.ClipPath(path, SKClipOperation.Difference);
				}

				canvas.DrawRect(new SKRect(0, 0, info.Width, info.Height), paint);
			}
		}

		public async Task FadeIn()
		{
			await Task.Delay(300);
			var parentAnimation = new Animation();
			var animation = new Animation(v =>
			{
				_t = (float)v;
				CanvasViewCtrl.InvalidateSurface();
			}, 0.0, 1, null, () =>
			{
				_isRunning = false;
				_animationEnded = true;
			});
			parentAnimation.Add(0, 1, animation);
			_isRunning = true;
			// Runs for 1000 ms at a 66 ms rate. When it finishes, the canvas is hidden unless the
			// animation was cancelled.
			parentAnimation.Commit(this, "scannerAnimation", 66, 1000, finished: (v, cancelled) =>
			{
				CanvasViewCtrl.IsVisible = cancelled;
			});
		}
	}
}
