/*
 * Drives the passenger's main map page. It keeps one current IMainPageState and moves between the
 * singleton states through GoToState and GoBackToState, which run OnExit on the old state and then
 * OnEnter on the new one. Push notifications come in through ProcessNotification, or through
 * navigation parameters. They are offered in turn to the base class, an open chat popup and the
 * current state, and only then reach a switch on their "Type" that reloads booking data from
 * ApiServices and changes state on the main thread. Driver pins on Map are refreshed on a timer
 * and recycled by tagging them Empty. The recent, favourite and points-of-interest lists are
 * loaded on first navigation and again after favourite toggles.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using LorneTix.Passenger.Controls;
using LorneTix.Passenger.Events;
using LorneTix.Passenger.Interfaces;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using LorneTix.Passenger.Views;
using LorneTix.Passenger.Views.Popups;
using MvvmHelpers;
using Newtonsoft.Json;
using PayPal.Forms;
using Prism.AppModel;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Rensaria.Services;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Internals;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Exceptions;
using Location = Xamarin.Essentials.Location;
using LatLng = Rensaria.Services.Abstractions.Models.LatLng;
using Distance = Xamarin.Forms.GoogleMaps.Distance;
using Polyline = Xamarin.Forms.GoogleMaps.Polyline;
using PaymentMethodViewModel = LorneTix.Passenger.Models.PaymentMethodViewModel;
using Plugin.FirebasePushNotification;
using Stripe;
using Xamarin.Essentials;
using System.Reactive.Linq;
using Rensaria.Services.Models;
using System.IO;

namespace LorneTix.Passenger.ViewModels
{
    /// <summary>
    /// IPageAware lets the page hand itself in through Page, and IConfirmNavigation lets
    /// CanNavigate hold back a hardware back press until the current state has handled it.
    /// </summary>
    public class MainPageViewModel : ViewModelBase, IPageAware, IPageLifecycleAware, IConfirmNavigation
    {
        /// <summary>
        /// Colour that MessageColor goes back to when the chat popup closes; PromptForNotes
        /// switches to a different colour after it sends notes as a chat message.
        /// </summary>
        private static readonly Color DefaultMessageColor = Color.FromHex("FF00248E");
        /// <summary>
        /// Width and height handed to every CarPinView for nearby-driver pins, both when a pin is
        /// created in RefreshDriversAsync and when it is repainted for a category in
        /// UpdateMapForCategoryChange.
        /// </summary>
        public static readonly Size DriverImageSize = new Size(24d, 24d);

        private bool _isMarkerVisible;
        private bool _hasCreditCard = false;
        private string _markerImage;
        private MapType _mapType;
        private BookMode _bookMode;
        private double _minBookHours;
        private PaymentMethodViewModel _paymentMethod = PaymentMethodViewModel.Empty;
        private bool _allowElectronicPayments;
        private bool _isForBookLater = false;
        private Position _dropoffPosition;
        private AssignedBookingData _assignedBookingData;
        private string _assignedBookingCategoryImage;
        private bool _isToggleMapTypeButtonVisible;
        private bool _isObnozaFoodVisible = false;
        private bool _isFoodHistoryVisible = false;
        private double _quickLinksHeight;
        private bool _isWhereToVisible;
        /// <summary>
        /// Added on top of QuickLinksHeight while the where-to panel is shown; with quick links 200
        /// high, WhereToOuterHeight is 270 and the bottom margins become 24 + 200 + 70 = 294.
        /// </summary>
        private const double WhereToCtrlHeight = 70d;
        private bool _showQuickLinks;
        private bool _isRecentLocationsBusy;
        private bool _isFavoriteLocationsBusy;
        private bool _isPointsOfInterestBusy;
        private bool _isPredictionsBusy;
        private bool _isPredictionsVisible = false;
        /// <summary>
        /// Starts at 2, the same tab OnNavigatedTo picks when points of interest are not empty; 1
        /// is picked for non-empty favourites and 0 when both are empty.
        /// </summary>
        private int _selectedTabIndex = 2;
        private string _messageIcon = MessageIconDefault;
        private IMainPageState _uiState;
        private Color _messageColor = DefaultMessageColor;
        private const string MessageIconDefault = "message.png";
        /// <summary>
        /// Loaded once in the constructor by the asset helper, from the image cache directory
        /// stored in _imageCachePath.
        /// </summary>
        internal BitmapAsset[] CarCarouselAssets;
        /// <summary>
        /// Set for the whole body of RefreshDriversAsync; both that method and the timer filter in
        /// CreateObservables read it to skip a refresh while one is running.
        /// </summary>
        private bool _refreshingDrivers;
        /// <summary>
        /// Timer subscription from CreateObservables; it is disposed by StopDriversRefresh, by
        /// OnNavigatedFrom and before each new subscription, so at most one timer is active.
        /// </summary>
        private IDisposable _refreshDriversObservable;
        private readonly string _imageCachePath;
        private readonly IAssetHelper _assetHelper;
        private readonly IDiskCache _diskCache;
        public readonly ISettingsService _settingsService;
        private readonly ILocationServiceManager _locationServiceManager;
        /// <summary>
        /// Runs RestoreFromClientStatusAsync inside SafeExecuteAsync; OnNavigatedTo executes it
        /// when a ClientStatusViewModel is passed and no push notification is.
        /// </summary>
        private readonly DelegateCommand<ClientStatusViewModel> _restoreClientStatusCommand;
        /// <summary>
        /// Lets OnNavigatedTo hand a notification dictionary that arrived as a navigation parameter
        /// to ProcessNotification without awaiting it.
        /// </summary>
        private readonly DelegateCommand<IDictionary<string, object>> _processNotificationCommand;

        /// <summary>
        /// Filled in by the page; the Page property below casts it to MainPage, so a page of any
        /// other type makes that getter throw InvalidCastException.
        /// </summary>
        Xamarin.Forms.Page IPageAware.Page { get; set; }

        public Thickness ObnozaFoodMargin
        {
            get
            {
                // Top margin follows the safe-area inset: with PageInsets.Top of 20 the margin is
                // 56 from the top and 16 from the right.
                return new Thickness(0.0, 36.0 + PageInsets.Top, 16.0, 0.0);
            }
        }

        /// <summary>
        /// Set from outside the view model. RecenterLocationAsync returns early while it is null,
        /// but the pin and polyline helpers below dereference it directly.
        /// </summary>
        internal Xamarin.Forms.GoogleMaps.Map Map { get; set; }

        internal MainPage Page
        {
            get { return (MainPage)((IPageAware)this).Page; }
            set { ((IPageAware)this).Page = value; }
        }

        internal PassengerService PassengerService { get; }
        internal IEventAggregator EventAggregator { get; }
        internal IGoogleMapsService GoogleMapsService { get; }
        /// <summary>
        /// One instance for the life of the view model; states and notification handlers overwrite
        /// its fields instead of replacing it, and its pickup and dropoff names feed the pin
        /// labels.
        /// </summary>
        internal BookingRequestModel BookingRequest { get; } = new BookingRequestModel();
        internal IKeyboardHelper KeyboardHelper { get; }
        internal ApiServices ApiServices { get; }
        internal IFacebookEventService FacebookEventService { get; }

        public bool IsMarkerVisible
        {
            get { return _isMarkerVisible; }
            set { SetProperty(ref _isMarkerVisible, value); }
        }

        public bool HasCreditCard
        {
            get { return _hasCreditCard; }
            set { SetProperty(ref _hasCreditCard, value); }
        }

        public string MarkerImage
        {
            get { return _markerImage; }
            set { SetProperty(ref _markerImage, value); }
        }

        public MapType MapType
        {
            get { return _mapType; }
            // MapTypeImage is computed from MapType, so the change callback raises it too and the
            // button image follows the map.
            set { SetProperty(ref _mapType, value, () => RaisePropertyChanged(() => MapTypeImage)); }
        }

        public string MapTypeImage
        {
            // Street gives map_geo.png and any other type gives map_roads.png;
            // ToggleMapTypeCommand moves between Street and Satellite, so these are the two images
            // normally seen.
            get { return MapType != MapType.Street ? "map_roads.png" : "map_geo.png"; }
        }

        public BookMode BookMode
        {
            get { return _bookMode; }
            set { SetProperty(ref _bookMode, value); }
        }

        public double MinBookHours
        {
            get { return _minBookHours; }
            set { SetProperty(ref _minBookHours, value); }
        }

        public bool AllowElectronicPayments
        {
            get { return _allowElectronicPayments; }
            set { SetProperty(ref _allowElectronicPayments, value); }
        }

        public bool IsForBookLater
        {
            get { return _isForBookLater; }
            set { SetProperty(ref _isForBookLater, value); }
        }

        public Position DropoffPosition
        {
            get { return _dropoffPosition; }
            set { SetProperty(ref _dropoffPosition, value); }
        }

        public AssignedBookingData AssignedBookingData
        {
            get { return _assignedBookingData; }
            set
            {
                // The change callback is an async lambda that is not awaited, so
                // AssignedBookingCategoryImage is set only after the category lookup completes and
                // may trail the new booking data for a moment.
                SetProperty(ref _assignedBookingData, value, async () =>
                {
                    var categoryModel = AssignedBookingData == null || !AssignedBookingData.DispatchedTorrizoCategoryId.HasValue ? null : await PassengerService.GetCarServiceFamily(AssignedBookingData.DispatchedTorrizoCategoryId.Value);
                    // With no booking or no dispatched category the image is null; otherwise the
                    // path is the cache file carclass_<lowercased category name>.png, for example
                    // carclass_boat.png for a category named Boat.
                    AssignedBookingCategoryImage = categoryModel == null ? null : System.IO.Path.Combine(_imageCachePath, $"carclass_{categoryModel.Name.ToLowerInvariant()}.png");
                });
            }
        }

        public string AssignedBookingCategoryImage
        {
            get { return _assignedBookingCategoryImage; }
            set { SetProperty(ref _assignedBookingCategoryImage, value); }
        }

        public PaymentMethodViewModel PaymentMethod
        {
            get { return _paymentMethod; }
            set { SetProperty(ref _paymentMethod, value); }
        }

        public bool IsToggleMapTypeButtonVisible
        {
            get { return _isToggleMapTypeButtonVisible; }
            set { SetProperty(ref _isToggleMapTypeButtonVisible, value); }
        }

        public bool SeenFoodWalkThrough
        {
            // Persisted in settings under the property's own name, so the walkthrough stays
            // dismissed across launches; it reads false until something stores a value.
            get { return SettingsService.GetValueOrDefault(nameof(SeenFoodWalkThrough), false); }
            set
            {
                SettingsService.AddOrUpdateValue(nameof(SeenFoodWalkThrough), value);
                RaisePropertyChanged(() => SeenFoodWalkThrough);
                // ShowFoodWalkThrough depends on this flag and has no backing field, so it must be
                // raised by hand.
                RaisePropertyChanged(() => ShowFoodWalkThrough);
            }
        }

        public bool IsObnozaFoodVisible
        {
            get { return _isObnozaFoodVisible; }
            set
            {
                // Both derived flags read this value, so both are raised whenever it changes.
                SetProperty(ref _isObnozaFoodVisible, value, () =>
                {
                    RaisePropertyChanged(() => ShowFoodButtons);
                    RaisePropertyChanged(() => ShowFoodWalkThrough);
                });
            }
        }

        public bool IsFoodHistoryVisible
        {
            get { return _isFoodHistoryVisible; }
            set
            {
                SetProperty(ref _isFoodHistoryVisible, value, () =>
                {
                    RaisePropertyChanged(() => ShowFoodButtons);
                });
            }
        }

        public bool ShowFoodButtons { get { return IsFoodHistoryVisible || IsObnozaFoodVisible; } }
        /// <summary>
        /// True only while food is visible and the walkthrough has not yet been seen, e.g. visible
        /// and unseen gives true, visible and seen gives false.
        /// </summary>
        public bool ShowFoodWalkThrough { get { return !SeenFoodWalkThrough && IsObnozaFoodVisible; } }

        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set { SetProperty(ref _selectedTabIndex, value); }
        }

        public double QuickLinksHeight
        {
            get { return _quickLinksHeight; }
            set
            {
                // Four layout values are computed from the quick-links height, so each one is
                // raised here; the IsWhereToVisible setter raises the same four.
                SetProperty(ref _quickLinksHeight, value, () =>
                {
                    RaisePropertyChanged(() => BottomLeftMargin);
                    RaisePropertyChanged(() => BottomRightMargin);
                    RaisePropertyChanged(() => WhereToOuterHeight);
                    RaisePropertyChanged(() => ChooseLocationsViewHeight);
                });
            }
        }

        public bool IsWhereToVisible
        {
            get { return _isWhereToVisible; }
            set
            {
                SetProperty(ref _isWhereToVisible, value, () =>
                {
                    RaisePropertyChanged(() => BottomLeftMargin);
                    RaisePropertyChanged(() => BottomRightMargin);
                    RaisePropertyChanged(() => WhereToOuterHeight);
                    RaisePropertyChanged(() => ChooseLocationsViewHeight);
                });
            }
        }

        public double WhereToOuterHeight
        {
            // -1 is the Xamarin.Forms value for "no requested size" while the panel is hidden;
            // when shown, quick links of 200 give 270.
            get { return !IsWhereToVisible ? -1 : QuickLinksHeight + WhereToCtrlHeight; }
        }

        public double ChooseLocationsViewHeight
        {
            get { return !IsWhereToVisible ? -1 : QuickLinksHeight; }
        }

        public Thickness BottomLeftMargin
        {
            // Hidden keeps a 24 bottom margin; shown pushes the buttons above the panel, e.g. 24 +
            // 200 + 70 = 294 with quick links 200 high.
            get { return !IsWhereToVisible ? new Thickness(16d, 0d, 0d, 24d) : new Thickness(16d, 0d, 0d, 24d + QuickLinksHeight + WhereToCtrlHeight); }
        }

        public Thickness BottomRightMargin
        {
            get { return !IsWhereToVisible ? new Thickness(0d, 0d, 16d, 24d) : new Thickness(0d, 0d, 16d, 24d + QuickLinksHeight + WhereToCtrlHeight); }
        }

        public bool ShowQuickLinks
        {
            get { return _showQuickLinks; }
            set { SetProperty(ref _showQuickLinks, value); }
        }

        public bool IsRecentLocationsBusy
        {
            get { return _isRecentLocationsBusy; }
            set { SetProperty(ref _isRecentLocationsBusy, value); }
        }

        public bool IsFavoriteLocationsBusy
        {
            get { return _isFavoriteLocationsBusy; }
            set { SetProperty(ref _isFavoriteLocationsBusy, value); }
        }

        public bool IsPointsOfInterestBusy
        {
            get { return _isPointsOfInterestBusy; }
            set { SetProperty(ref _isPointsOfInterestBusy, value); }
        }

        public bool IsPredictionsBusy
        {
            get { return _isPredictionsBusy; }
            set { SetProperty(ref _isPredictionsBusy, value); }
        }

        public bool IsPredictionsVisible
        {
            get { return _isPredictionsVisible; }
            set { SetProperty(ref _isPredictionsVisible, value); }
        }

        public ObservableRangeCollection<AddressLink> RecentLocations { get; }
        public ObservableRangeCollection<AddressLink> FavoriteLocations { get; }
        public ObservableRangeCollection<AddressLink> PointsOfInterest { get; }
        public ObservableRangeCollection<AddressLink> Predictions { get; }

        public DelegateCommand RefreshRecentLocationsCommand { get; }
        public DelegateCommand<bool?> RefreshFavoriteLocationsCommand { get; }
        public DelegateCommand RefreshPointsOfInterestCommand { get; }
        public DelegateCommand<AddressLink> ToggleFavoriteAddressCommand { get; }
        public DelegateCommand WhereToCommand { get; }
        public DelegateCommand QuickLinksTappedCommand { get; }
        public DelegateCommand<AddressLink> LocationTappedCommand { get; }
        public DelegateCommand ShowBoatInfoCommand { get; }

        public DelegateCommand OpenMenuCommand { get; }
        public DelegateCommand<LatLng> RecenterCommand { get; }
        public DelegateCommand BookLaterCommand { get; }
        public DelegateCommand<string> NavigateCommand { get; }
        public DelegateCommand ToggleMapTypeCommand { get; }
        public DelegateCommand NavigateToOrdersHistoryCommand { get; }
        public DelegateCommand NavigateToFoodCommand { get; }
        public DelegateCommand ConfirmDropoffCommand { get; }
        /// <summary>
        /// Read-only; the state changes only through GoToState and GoBackToState, which raise this
        /// property after the new state has entered.
        /// </summary>
        public IMainPageState UIState { get { return _uiState; } }
        public LatLng RecenterTo { get; set; }
        /// <summary>
        /// When set, RecenterLocationAsync uses this radius instead of its 0.5 km default.
        /// </summary>
        public Distance? RecenterDistance { get; set; }
        public string MessageIcon { get { return _messageIcon; } set { SetProperty(ref _messageIcon, value); } }
        public Color MessageColor { get { return _messageColor; } set { SetProperty(ref _messageColor, value); } }
        /// <summary>
        /// Asking for the state that is already current does nothing, so neither OnExit nor OnEnter
        /// runs again.
        /// </summary>
        public async Task GoToState(IMainPageState state, INavigationParameters parameters = null)
        {
            if (EqualityComparer<IMainPageState>.Default.Equals(_uiState, state))
            {
                return;
            }

            // The mode key is added to the instance the caller passed, so the same object is seen
            // by the old state's OnExit and the new state's OnEnter.
            parameters = parameters ?? new NavigationParameters();
            parameters.Add("__NavigationStateMode", NavigationMode.New);

            if (_uiState != null)
            {
                await _uiState.OnExit(parameters);
            }

            // Assigned between the two calls: during OnExit UIState still returns the old state,
            // during OnEnter it returns the new one.
            _uiState = state;

            if (_uiState != null)
            {
                await _uiState.OnEnter(parameters);
            }

            // Raised only after OnEnter has completed, so bindings see the new state once it has
            // set itself up.
            RaisePropertyChanged(() => UIState);
        }

        /// <summary>
        /// Same sequence as GoToState but tags the parameters with NavigationMode.Back so states
        /// can tell a return from a forward move; used, for example, when no driver was found and
        /// the user goes back to choosing a vehicle.
        /// </summary>
        public async Task GoBackToState(IMainPageState state, INavigationParameters parameters = null)
        {
            if (EqualityComparer<IMainPageState>.Default.Equals(_uiState, state))
            {
                return;
            }

            parameters = parameters ?? new NavigationParameters();
            parameters.Add("__NavigationStateMode", NavigationMode.Back);

            if (_uiState != null)
            {
                await _uiState.OnExit(parameters);
            }

            _uiState = state;

            if (_uiState != null)
            {
                await _uiState.OnEnter(parameters);
            }

            RaisePropertyChanged(() => UIState);
        }
        /// <summary>
        /// Opens the add-payment page in its electronic-method selection mode, forcing electronic
        /// payments to be allowed on that page.
        /// </summary>
        private async Task EnforceElectronicPaymentMethodAsync()
        {
            // we don't allow user to leave until he/she has an electronic payment method.
            await NavigationService.NavigateToViewModelAsync<AddPaymentMethodPageViewModel>(new NavigationParameters
            {
                { "useMode", "selectElectronicPaymentMethod" },
                { "forceAllowElectronicPayments", true }
            });
        }

        /// <summary>
        /// Stores the services, wires the event subscription and builds every command;
        /// _imageCachePath must be set before CarCarouselAssets is loaded, since the assets are
        /// read from that directory.
        /// </summary>
        public MainPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ISettingsService settingsService,
            IEventAggregator eventAggregator,
            PassengerService passengerService,
            ILocationServiceManager locationServiceManager,
            IGoogleMapsService googleMapsService,
            IFacebookEventService facebookEventService,
            IAssetHelper assetHelper,
            IDiskCache diskCache,
            IKeyboardHelper keyboardHelper,
            ApiServices apiServices)
            : base(navigationService, pageDialogService, settingsService)
        {
            PassengerService = passengerService;
            _assetHelper = assetHelper;
            _diskCache = diskCache;
            _settingsService = settingsService;
            KeyboardHelper = keyboardHelper;
            _locationServiceManager = locationServiceManager;
            FacebookEventService = facebookEventService;
            GoogleMapsService = googleMapsService;
            ApiServices = apiServices;
            EventAggregator = eventAggregator;

            // Starts in immediate booking; the BOOK_LATER path of the event subscription below
            // switches it to BookLater.
            BookMode = BookMode.BookNow;

            _processNotificationCommand = new DelegateCommand<IDictionary<string, object>>(async x => await ProcessNotification(x));

            _restoreClientStatusCommand = new DelegateCommand<ClientStatusViewModel>(async x =>
                await SafeExecuteAsync(async () => await RestoreFromClientStatusAsync(x)));

            // Handles every navigation published on this event, including those from
            // NavigateCommand and BookLaterCommand; null contexts and blank paths are dropped.
            EventAggregator.GetEvent<MasterDetailWorkAroundNavigateEvent>().Subscribe(async ctx =>
            {
                if (ctx == null) { return; }
                if (String.IsNullOrWhiteSpace(ctx.Path)) { return; }
                if (string.CompareOrdinal(ctx.Path, "BOOK_LATER") == 0)
                {
                    // do we have a credit card?
                    var paymentMethods = (await PassengerService.GetPaymentMethods(false, true)).Items.Where(x => x.IsEnabled).ToList();
                    // True when any enabled payment method has a type other than "Cash": enabled
                    // [Cash, CreditCard] gives true, [Cash] or an empty list gives false.
                    if (!paymentMethods.Any(p => p.Type != "Cash"))
                    {
                        HasCreditCard = false;
                    } else
                    {
                        HasCreditCard = true;
                    }

                    BookMode = BookMode.BookLater;
                    // BOOK_LATER is not a page: instead of navigating, the view model opens the
                    // location chooser with pickup first; ctx.Parameters must be non-null here,
                    // which BookLaterCommand guarantees.
                    ctx.Parameters.Add("LocationMode", LocationMode.Pickup);
                    await GoToState(ChooseLocationsMainPageState.Instance, ctx.Parameters);
                    return;
                }

                // Any other path goes to the navigation service; Parameters is null for every
                // NavigateCommand path except "WalletPage".
                await NavigationService.NavigateAsync(ctx.Path, ctx.Parameters);
            });

            RecenterCommand = new DelegateCommand<LatLng>(async position => await RecenterLocationAsync(position));

            // Publishes true to open the menu; NavigateCommand publishes false to close it before
            // navigating.
            OpenMenuCommand = new DelegateCommand(() => eventAggregator.GetEvent<ShowHideMenuEvent>().Publish(true));

            BookLaterCommand = new DelegateCommand(() =>
            {
                eventAggregator.GetEvent<MasterDetailWorkAroundNavigateEvent>().Publish(
                    new NavigationContext { Path = "BOOK_LATER", Parameters = new NavigationParameters() });
            });

            // IsBusy stays true through the location lookup, geocoding and navigation, and the
            // finally block clears it even when one of them throws.
            NavigateToOrdersHistoryCommand = new DelegateCommand(async () =>
            {
                try
                {
                    IsBusy = true;
                    RaisePropertyChanged(nameof(WhereToCtrlHeight));
                    var navigationParams = new NavigationParameters();
                    navigationParams.Add("useMode", "history");

                    // The location is optional: with no last-known position the offers page gets
                    // only useMode "history".
                    var location = await GeolocationServiceHelper.GetSafeLastKnownLocationAsync();
                    if (location != null)
                    {
                        var placemark = (await Geocoding.GetPlacemarksAsync(location))?.FirstOrDefault();
                        // Placemark parts are joined even when missing, e.g. "Main St", "5",
                        // "Town", "Land" gives "Main St 5, Town, Land", and a null placemark
                        // leaves only the ", , " separators.
                        var address = placemark?.Thoroughfare + (placemark?.SubThoroughfare != null ? " " + placemark.SubThoroughfare : "") + ", " + placemark?.Locality + ", " + placemark?.CountryName;

                        var data = new TorrizoLocationViewModel()
                        {
                            Address = address,
                            Geography = new LatLng()
                            {
                                Lat = location.Latitude,
                                Lng = location.Longitude
                            }
                        };

                        navigationParams.Add("Location", data);
                    }

                    await NavigationService.NavigateToViewModelAsync<OffersPageViewModel>(navigationParams);
                }
                finally
                {
                    IsBusy = false;
                }
            });

            // The first visit shows the walkthrough page; once SeenFoodWalkThrough is stored as
            // true, the page goes straight to the order drop-off state.
            NavigateToFoodCommand = new DelegateCommand(async () =>
            {
                if (!SeenFoodWalkThrough)
                {
                    await NavigationService.NavigateToViewModelAsync<OfferInitialPageViewModel>();
                }
                else
                {
                    await GoToState(OrderDropOffPageState.Instance);
                }
            });

            // Street goes to Satellite; any other type, Hybrid included, goes to Street.
            ToggleMapTypeCommand = new DelegateCommand(() => MapType = MapType == MapType.Street ? MapType.Satellite : MapType.Street);

            RecentLocations = new ObservableRangeCollection<AddressLink>();
            FavoriteLocations = new ObservableRangeCollection<AddressLink>();
            PointsOfInterest = new ObservableRangeCollection<AddressLink>();
            Predictions = new ObservableRangeCollection<AddressLink>();
            ShowBoatInfoCommand = new DelegateCommand(async () =>
            {
                // The popup image is read from the same image cache directory the constructor
                // stores in _imageCachePath.
                var popupPage = new BoatInfoPopup(System.IO.Path.Combine(_diskCache.GetOrCreatePath("imgcache"), "carclass_boat.png"))
                {
                    CloseWhenBackgroundIsClicked = true
                };

                await PopupNavigation.Instance.PushAsync(popupPage);
            });

            // Each refresh command is disabled while its own list is loading; ObservesProperty
            // re-evaluates CanExecute whenever the busy flag changes.
            RefreshRecentLocationsCommand = new DelegateCommand(async () => await RefreshRecentLocationsAsync(), () => !IsRecentLocationsBusy)
                .ObservesProperty(() => IsRecentLocationsBusy);

            // The command parameter passes straight through as forceRemote, so binding with no
            // parameter asks for a remote reload.
            RefreshFavoriteLocationsCommand = new DelegateCommand<bool?>(async x => await RefreshFavoriteLocationsAsync(x), x => !IsFavoriteLocationsBusy)
                .ObservesProperty(() => IsFavoriteLocationsBusy);

            RefreshPointsOfInterestCommand = new DelegateCommand(async () => await RefreshPointsOfInterestAsync(), () => !IsPointsOfInterestBusy)
                .ObservesProperty(() => IsPointsOfInterestBusy);

            // CanExecute is checked again inside the body because Execute can be called directly;
            // toggles are refused while the page or any list is busy, since a toggle reloads the
            // lists.
            ToggleFavoriteAddressCommand = new DelegateCommand<AddressLink>(async x =>
            {
                if (ToggleFavoriteAddressCommand.CanExecute(x))
                {
                    await ToggleFavoriteAddressAsync(x);
                }
            }, x => !IsBusy && !IsRecentLocationsBusy && !IsFavoriteLocationsBusy && !IsPointsOfInterestBusy)
                .ObservesProperty(() => IsBusy)
                .ObservesProperty(() => IsRecentLocationsBusy)
                .ObservesProperty(() => IsFavoriteLocationsBusy)
                .ObservesProperty(() => IsPointsOfInterestBusy);

            _imageCachePath = _diskCache.GetOrCreatePath("imgcache");

            // Reads the car bitmaps from the cache directory resolved on the line above.
            CarCarouselAssets = _assetHelper.GetSkBitmaps(_imageCachePath);

            // No parameters are passed, so GoToState builds a fresh set for the location chooser.
            WhereToCommand = new DelegateCommand(async () => await GoToState(ChooseLocationsMainPageState.Instance));

            // A tap on the quick links asks the page to expand them to full height.
            QuickLinksTappedCommand = new DelegateCommand(() => SetQuickLinksHeight(true));

            // Errors from resolving and navigating to a tapped address are contained by
            // SafeExecuteAsync instead of reaching the command.
            LocationTappedCommand = new DelegateCommand<AddressLink>(async x =>
            {
                await SafeExecuteAsync(async () => await LocationTappedAsync(x));
            });

            // Closes the menu first, then routes the path through
            // MasterDetailWorkAroundNavigateEvent and the subscription above instead of navigating
            // directly.
            NavigateCommand = new DelegateCommand<string>(path =>
            {
                eventAggregator.GetEvent<ShowHideMenuEvent>().Publish(false);

                // Im sorry, this is the only way a can hack into an iOS xamarin issue
                // https://github.com/xamarin/Xamarin.Forms/pull/4386
                eventAggregator.GetEvent<MasterDetailWorkAroundNavigateEvent>().Publish(
                    new NavigationContext { Path = path, Parameters = path == "WalletPage" ? new NavigationParameters() { { "forceAllowElectronicPayments", true } } : null });
                return;

            });

        }

        /// <summary>
        /// Delegates to the page; Page must already hold a MainPage.
        /// </summary>
        public void SetQuickLinksHeight(bool full)
        {
            Page.SetQuickLinksHeight(full);
        }

        /// <summary>
        /// While the location chooser is the current state, taps belong to it; otherwise the tap is
        /// treated as choosing a dropoff from the initial screen.
        /// </summary>
        private Task LocationTappedAsync(AddressLink addressLink)
        {
            if (UIState == ChooseLocationsMainPageState.Instance)
            {
                return ((ChooseLocationsMainPageState)UIState).LocationTappedAsync(addressLink);
            }

            return LocationTappedImplAsync(addressLink);
        }

        /// <summary>
        /// Turns a tapped address into a dropoff. A PlaceId is preferred and resolved through
        /// Google place details; without one, the link's stored coordinates are used. When neither
        /// yields coordinates nothing changes.
        /// </summary>
        public async Task LocationTappedImplAsync(AddressLink addressLink)
        {
            if (addressLink == null)
            {
                return;
            }

            TorrizoLocationViewModel locationViewModel = null;

            if (!String.IsNullOrWhiteSpace(addressLink.PlaceId))
            {
                var details = await GoogleMapsService.GetDetails(addressLink.PlaceId);
                // When details return no geometry, locationViewModel stays null; this branch does
                // not fall back to addressLink.Location.
                var location = details.Item?.Geometry?.Location;

                if (location != null)
                {
                    locationViewModel = new TorrizoLocationViewModel
                    {
                        PlaceId = details.Item.PlaceId,
                        Name = details.Item.Name,
                        Address = details.Item.FormattedAddress,
                        Geography = new LatLng { Lat = location.Latitude, Lng = location.Longitude }
                    };
                }
            }
            else if (addressLink.Location != null)
            {
                locationViewModel = new TorrizoLocationViewModel
                {
                    PlaceId = addressLink.PlaceId,
                    Name = addressLink.Header,
                    Address = addressLink.Address,
                    Geography = addressLink.Location
                };
            }

            // On success the dropoff is stored on the shared BookingRequest and the vehicle
            // chooser is told, through "__navigationFromInitialState", that it was reached from
            // the initial screen.
            if (locationViewModel != null)
            {
                BookingRequest.DropoffLocationViewModel = locationViewModel;
                var parameters = new NavigationParameters();

                parameters.Add("__navigationFromInitialState", true);

                await GoToState(ChooseVehicleMainPageState.Instance, parameters);
            }
        }

        /// <summary>
        /// Hands this view model to each of the nine state singletons; later GoToState calls act on
        /// those singletons.
        /// </summary>
        public void Initialize()
        {
            InitialMainPageState.Initialize(this);
            ChooseLocationsMainPageState.Initialize(this);
            ChooseVehicleMainPageState.Initialize(this);
            ConfirmPickupMainPageState.Initialize(this);
            ChooseDateTimePageState.Initialize(this);
            DriverFoundMainPageState.Initialize(this);
            DriverSearchMainPageState.Initialize(this);
            OnTripMainPageState.Initialize(this);
            OrderDropOffPageState.Initialize(this);
        }
        /// <summary>
        /// Forwards appearance to seven of the states; InitialMainPageState and
        /// DriverSearchMainPageState are not called here.
        /// </summary>
        public void OnAppearing()
        {
            ChooseLocationsMainPageState.Instance.OnAppearing();
            ChooseVehicleMainPageState.Instance.OnAppearing();
            ChooseDateTimePageState.Instance.OnAppearing();
            ConfirmPickupMainPageState.Instance.OnAppearing();
            DriverFoundMainPageState.Instance.OnAppearing();
            OnTripMainPageState.Instance.OnAppearing();
            OrderDropOffPageState.Instance.OnAppearing();
        }

        public void OnDisappearing()
        {
        }
        /// <summary>
        /// Layout changes reach only the current state; nothing happens while no state is set.
        /// </summary>
        public void OnLayoutChanged(LayoutContext ctx)
        {
            UIState?.OnLayoutChanged(ctx);
        }
        /// <summary>
        /// Set by ShowChat and cleared by the popup's close callback; while it is set,
        /// notifications the chat accepts are sent to it first.
        /// </summary>
        private ChatPopupViewModel _chatPopup = null;

        /// <summary>
        /// Accepts a notification when the base class or an open chat accepts it, or when both
        /// "Type" and "Data" keys can be read as strings; a missing key or wrong type throws, is
        /// tracked and gives false.
        /// </summary>
        public override async Task<bool> CanProcess(IDictionary<string, object> args)
        {
            if (await base.CanProcess(args))
            {
                return true;
            }

            if (_chatPopup != null && await _chatPopup.CanProcess(args))
            {
                return true;
            }

            // The two values are read only so that a missing key or bad type throws; any readable
            // pair is accepted, whatever the type name.
            try
            {
                var type = (string)args["Type"];
                var data = (string)args["Data"];

                return true;
            }
            catch (Exception exception)
            {
                TrackError(exception);
            }

            return false;
        }

        /// <summary>
        /// Handlers are tried in priority order: base class, open chat popup, current state, then
        /// the type switch below. The finally block clears the stored notification whether it was
        /// handled, ignored or failed.
        /// </summary>
        public override async Task ProcessNotification(IDictionary<string, object> args)
        {
            try
            {
                if (await base.CanProcess(args))
                {
                    await base.ProcessNotification(args);
                    return;
                }

                if (_chatPopup != null && await _chatPopup.CanProcess(args))
                {
                    await _chatPopup.ProcessNotification(args);
                    return;
                }

                // States get the notification before the generic switch, so a state can take over
                // a type that the switch also lists.
                if (UIState != null)
                {
                    if (await UIState.CanProcess(args))
                    {
                        await UIState.ProcessNotification(args);
                        return;
                    }
                }

                // Type names not listed in the switch fall through silently; the stored
                // notification is still cleared.
                var type = (string)args["Type"];
                var data = (string)args["Data"];

                switch (type)
                {
                    case @"PromoMessage":
                        // Data is JSON with the promo Title and Message shown in the dialog.
                        var promoMessage = JsonConvert.DeserializeObject<PromoMessage>(data);
                        // The dialog work is queued on the main thread and this method moves on;
                        // exceptions inside such queued lambdas do not reach the catch below.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await PopupNavigation.Instance.SafePopAllAsync();

                            await DialogPopup.Show("dlg_success.png",
                                promoMessage.Title,
                                promoMessage.Message, "Ok");
                        });
                        break;
                    case @"BlockedClient":
                        // Data must be a JSON object; without a "Blocked" key nothing is shown.
                        if (!JObject.Parse(data).TryGetValue("Blocked", out JToken val))
                        {
                            break;
                        }

                        // true shows the blocked dialog and false the un-blocked one; both first
                        // close any open popups.
                        if (val.ToObject<bool>())
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await PopupNavigation.Instance.SafePopAllAsync();
                                await DialogPopup.ShowError("YOUR ACCOUNT WAS BLOCKED", "please contact us", "Ok");
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await PopupNavigation.Instance.SafePopAllAsync();
                                await DialogPopup.ShowSuccess("YOUR ACCOUNT WAS UN-BLOCKED", "", "Ok");
                            });
                        }

                        break;
                    case @"CancelledByDispatch":
                        
                            // Dispatch cancellation vibrates, closes popups and resets the page to
                            // the initial state before the warning is shown.
                            Device.BeginInvokeOnMainThread(async () =>
                        {
                            Vibration.Vibrate();
                            await PopupNavigation.Instance.SafePopAllAsync();
                            await GoToState(InitialMainPageState.Instance);
                            await DialogPopup.ShowWarning("YOUR RIDE", "was cancelled", "OK");
                        });
                        break;
                    case @"ChangedDriver":
                        await ProcessChangedDriverAsync(data);
                        break;

                    case "CancelledByDriverNoClient":
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                Vibration.Vibrate();
                                await PopupNavigation.Instance.SafePopAllAsync();
                                await GoToState(InitialMainPageState.Instance);
                                await DialogPopup.ShowWarning("The driver canceled the ride due to client's no show.");
                            });
                            
                            break;

                    case @"CanceledTorrizoBooking":
                        await ProcessCanceledTorrizoBookingAsync(data);
                        break;
                    // Goes back, not forward, to the vehicle chooser so the same request can be
                    // tried again.
                    case @"CanceledTorrizoBookingRequestNoAvailableDrivers":
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            Vibration.Vibrate();
                            await PopupNavigation.Instance.SafePopAllAsync();
                            await GoBackToState(ChooseVehicleMainPageState.Instance);
                            await DialogPopup.ShowWarning("DRIVER NOT FOUND", "please try again later", "OK");
                        });
                        break;
                    case @"AssignedTorrizoDriverBooking":
                        await ProcessAssignedTorrizoDriverBookingAsync(data);
                        break;
                    case @"DriverArriving":
                        await ProcessDriverArrivingAsync(data);
                        break;
                    case @"DriverArrived":
                        await ProcessDriverArrivedAsync(data);
                        break;
                    case @"StartJourney":
                        // Trip start moves the page into the on-trip state.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            Vibration.Vibrate();
                            await PopupNavigation.Instance.SafePopAllAsync();
                            await GoToState(OnTripMainPageState.Instance);
                        });
                        break;
                    case @"PaymentFailedWaitingForClientPayment":
                        ProcessPaymentFailed(data);
                        break;
                    case @"CompletedTorrizoBooking":
                        ProcessCompletedTorrizoBooking(data);
                        break;
                }
            }
            catch (Exception exception)
            {
                // Failures in parsing or in the awaited API calls are shown to the user with the
                // exception message.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DialogPopup.ShowError("Error", exception.Message, "Ok");
                });
            }
            finally
            {
                // Runs after every path, including the early returns to the base class, chat and
                // state handlers.
                PassengerService.ClearStoredNotification();
            }
        }

        /// <summary>
        /// Handles a driver cancelling: not rescheduled returns to the initial state; rescheduled
        /// book-later only warns; a rescheduled immediate booking restores the request and searches
        /// again.
        /// </summary>
        private async Task ProcessCanceledTorrizoBookingAsync(string jsonData)
        {
            var model = JsonConvert.DeserializeObject<CanceledTorrizoBookingModel>(jsonData);
            // The request status is fetched before branching, even for the not-rescheduled case
            // that does not use it.
            var bookingRequestStatus = await ApiServices.GetTorrizoBookingRequestStatus(model.BookingRequestId);

            // Here the state changes before popups are closed, the reverse of most other handlers.
            if (!model.Rescheduled)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    Vibration.Vibrate();
                    await GoToState(InitialMainPageState.Instance);
                    await PopupNavigation.Instance.SafePopAllAsync();
                    await DialogPopup.ShowWarning("Canceled Booking", "your driver has cancelled", "OK");
                });
            }
            else if (bookingRequestStatus.BookLater)
            {
                // A rescheduled book-later booking keeps the current state and only informs the
                // user.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    Vibration.Vibrate();
                    await PopupNavigation.Instance.SafePopAllAsync();
                    await DialogPopup.ShowWarning("Canceled Booking", "trying to schedule a new driver", "OK");
                });
            }
            else
            {
                // The shared BookingRequest is refilled from the server status so the driver
                // search state works on the cancelled request's id, category and locations.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    Vibration.Vibrate();

                    BookingRequest.RequestId = bookingRequestStatus.BookingRequestId;
                    BookingRequest.TorrizoCategoryId = bookingRequestStatus.RequestedTorrizoCategoryId;
                    BookingRequest.PickupLocationViewModel = bookingRequestStatus.PickupLocationViewModel;
                    BookingRequest.DropoffLocationViewModel = bookingRequestStatus.DropoffLocationViewModel;
                    await GoToState(DriverSearchMainPageState.Instance);
                    await PopupNavigation.Instance.SafePopAllAsync();
                    await DialogPopup.ShowWarning("Canceled Booking", "trying to schedule a new driver", "OK");
                });
            }
        }

        /// <summary>
        /// Completed trips reset to the initial state and then open the rating page with the parsed
        /// rating data.
        /// </summary>
        private void ProcessCompletedTorrizoBooking(string jsonData)
        {
            ClientRatingViewModel clientRatingModel = JsonConvert.DeserializeObject<ClientRatingViewModel>(jsonData);
            Device.BeginInvokeOnMainThread(async () =>
            {
                Vibration.Vibrate();
                await PopupNavigation.Instance.SafePopAllAsync();
                await GoToState(InitialMainPageState.Instance);
                // "IMainPageState" is the same key OnNavigatedTo reads to switch states.
                await NavigationService.SafeNavigateAsync(NavigationHelper.PageOfViewModel<RatingPageViewModel>(),
                    new NavigationParameters {
                        { "ClientRatingViewModel", clientRatingModel },
                        {  "IMainPageState", InitialMainPageState.Instance }
                    });
            });
        }

        /// <summary>
        /// Parses the same rating model as a completed booking but opens the payment-failed page,
        /// with no state parameter.
        /// </summary>
        private void ProcessPaymentFailed(string jsonData)
        {
            ClientRatingViewModel clientRatingModel = JsonConvert.DeserializeObject<ClientRatingViewModel>(jsonData);
            Device.BeginInvokeOnMainThread(async () =>
            {
                Vibration.Vibrate();
                await PopupNavigation.Instance.SafePopAllAsync();
                await GoToState(InitialMainPageState.Instance);
                await NavigationService.SafeNavigateAsync(NavigationHelper.PageOfViewModel<PaymentFailedPageViewModel>(),
                    new NavigationParameters { { "ClientRatingViewModel", clientRatingModel } });
            });
        }

        /// <summary>
        /// A driver change: the notification supplies the ids and the rest of the booking is
        /// reloaded from the server status.
        /// </summary>
        private async Task ProcessChangedDriverAsync(string jsonData)
        {
            // Name, photo, rating and the other driver fields below replace whatever the
            // notification carried.
            var bookingData = JsonConvert.DeserializeObject<AssignedBookingData>(jsonData);
            var bookingStatus = await ApiServices.GetTorrizoBookingStatus(bookingData.DriverBookingId);
            bookingData.Name = bookingStatus.Name;
            bookingData.Photo = bookingStatus.Photo;
            bookingData.Rating = bookingStatus.Rating;
            bookingData.RequestedTorrizoCategoryId = bookingStatus.RequestedTorrizoCategoryId;
            bookingData.DispatchedTorrizoCategoryId = bookingStatus.DispatchedTorrizoCategoryId;
            bookingData.CarDescription = bookingStatus.CarDescription;
            bookingData.RegistrationNo = bookingStatus.RegistrationNo;
            bookingData.DriverPhoneNumber = bookingStatus.PhoneNumber;
            bookingData.PaymentMethod = bookingStatus.PaymentMethod;
            bookingData.StripeCardId = bookingStatus.StripeCardId;
            bookingData.PayPalClientMetadataId = bookingStatus.PayPalClientMetadataId;
            bookingData.EstimatedPrice = bookingStatus.EstimatedPrice;
            bookingData.BookLater = bookingStatus.BookLater;
            bookingData.Notes = bookingStatus.Notes;

            Device.BeginInvokeOnMainThread(async () =>
            {
                Vibration.Vibrate();
                await PopupNavigation.Instance.SafePopAllAsync();

                // The status string must name a TorrizoBookingStatus member; any other value makes
                // Enum.Parse throw inside this queued lambda.
                var status = (TorrizoBookingStatus)Enum.Parse(typeof(TorrizoBookingStatus), bookingStatus.Status);
                
                // Any status after Created moves the page to DriverFound from whatever state it is
                // in; e.g. Created while on the initial screen changes nothing and only the dialog
                // appears.
                if (UIState != DriverFoundMainPageState.Instance && status > TorrizoBookingStatus.Created)
                {
                    await GoToState(DriverFoundMainPageState.Instance);
                }

                // The new booking data is stored only when the page is in DriverFound, whether it
                // was already there or just moved there.
                if (UIState == DriverFoundMainPageState.Instance)
                {
                    AssignedBookingData = bookingData;
                }
                
                await DialogPopup.Show("dlg_carswap.png", "THERE WAS A DRIVER CHANGE TO SERVE YOU MORE EFFICIENTLY");
            });
        }


        /// <summary>
        /// Driver arrival: the notification gives only UserId, BookingId and BookingRequestId;
        /// everything else is loaded from the booking status.
        /// </summary>
        private async Task ProcessDriverArrivedAsync(string jsonData)
        {
            var jo = JObject.Parse(jsonData);

            var bookingData = new AssignedBookingData()
            {
                UserId = (string)jo["UserId"],
                DriverBookingId = (long)jo["BookingId"],
                BookingRequestId = (long)jo["BookingRequestId"]
            };

            var bookingStatus = await ApiServices.GetTorrizoBookingStatus(bookingData.DriverBookingId);
            bookingData.Name = bookingStatus.Name;
            bookingData.Photo = bookingStatus.Photo;
            bookingData.Rating = bookingStatus.Rating;
            bookingData.CarDescription = bookingStatus.CarDescription;
            bookingData.RegistrationNo = bookingStatus.RegistrationNo;
            bookingData.DriverPhoneNumber = bookingStatus.PhoneNumber;
            bookingData.RequestedTorrizoCategoryId = bookingStatus.RequestedTorrizoCategoryId;
            bookingData.DispatchedTorrizoCategoryId = bookingStatus.DispatchedTorrizoCategoryId;
            bookingData.UserHasAcceptedTorrizoCategoryPromotedCar = bookingStatus.UserHasAcceptedTorrizoCategoryPromotedCar;
            // The new object starts with no locations, so these always take the previous assigned
            // booking's values, or else the booking request's.
            bookingData.PickupLocation = bookingData.PickupLocation ?? AssignedBookingData?.PickupLocation ?? BookingRequest.PickupLocationViewModel;
            bookingData.DropoffLocation = bookingData.DropoffLocation ?? AssignedBookingData?.DropoffLocation ?? BookingRequest.DropoffLocationViewModel;
            bookingData.PaymentMethod = bookingStatus.PaymentMethod;
            bookingData.StripeCardId = bookingStatus.StripeCardId;
            bookingData.PayPalClientMetadataId = bookingStatus.PayPalClientMetadataId;
            bookingData.EstimatedPrice = bookingStatus.EstimatedPrice;
            bookingData.BookLater = bookingStatus.BookLater;
            bookingData.Notes = bookingStatus.Notes;
            AssignedBookingData = bookingData;
            // Started without awaiting; UpdateLastKnownLocation catches and tracks its own errors.
            UpdateLastKnownLocation(AssignedBookingData.DriverBookingId, false);

            Device.BeginInvokeOnMainThread(async () =>
            {
                Vibration.Vibrate();

                if (UIState != DriverFoundMainPageState.Instance)
                {
                    await GoToState(DriverFoundMainPageState.Instance);
                }

                await PopupNavigation.Instance.SafePopAllAsync();
                // A promoted category must be confirmed first: accepting shows the arrival
                // message, declining cancels the booking and returns to the initial screen.
                if (ShouldInformClientForCategoryPromotion(AssignedBookingData))
                {
                    await InformClientForCategoryPromotion(AssignedBookingData.DispatchedTorrizoCategoryId.Value, async () =>
                    {
                        await DialogPopup.ShowSuccess("YOUR DRIVER HAS ARRIVED!");
                    }, async () =>
                    {
                        await GoToState(InitialMainPageState.Instance);
                    });
                }
                else
                {

                    await DialogPopup.ShowSuccess("YOUR DRIVER HAS ARRIVED!");
                }
            });
        }

        /// <summary>
        /// Same steps as the arrival handler, but with the one-minute-away dialog.
        /// </summary>
        private async Task ProcessDriverArrivingAsync(string jsonData)
        {
            var jo = JObject.Parse(jsonData);

            var bookingData = new AssignedBookingData()
            {
                UserId = (string)jo["UserId"],
                DriverBookingId = (long)jo["BookingId"],
                BookingRequestId = (long)jo["BookingRequestId"],
            };

            var bookingStatus = await ApiServices.GetTorrizoBookingStatus(bookingData.DriverBookingId);

            bookingData.Name = bookingStatus.Name;
            bookingData.Photo = bookingStatus.Photo;
            bookingData.Rating = bookingStatus.Rating;
            bookingData.RequestedTorrizoCategoryId = bookingStatus.RequestedTorrizoCategoryId;
            bookingData.DispatchedTorrizoCategoryId = bookingStatus.DispatchedTorrizoCategoryId;
            bookingData.UserHasAcceptedTorrizoCategoryPromotedCar = bookingStatus.UserHasAcceptedTorrizoCategoryPromotedCar;
            bookingData.CarDescription = bookingStatus.CarDescription;
            bookingData.RegistrationNo = bookingStatus.RegistrationNo;
            bookingData.DriverPhoneNumber = bookingStatus.PhoneNumber;
            bookingData.PickupLocation = bookingData.PickupLocation ?? AssignedBookingData?.PickupLocation ?? BookingRequest.PickupLocationViewModel;
            bookingData.DropoffLocation = bookingData.DropoffLocation ?? AssignedBookingData?.DropoffLocation ?? BookingRequest.DropoffLocationViewModel;
            bookingData.PaymentMethod = bookingStatus.PaymentMethod;
            bookingData.StripeCardId = bookingStatus.StripeCardId;
            bookingData.PayPalClientMetadataId = bookingStatus.PayPalClientMetadataId;
            bookingData.EstimatedPrice = bookingStatus.EstimatedPrice;
            bookingData.BookLater = bookingStatus.BookLater;
            bookingData.Notes = bookingStatus.Notes;
            AssignedBookingData = bookingData;

            Device.BeginInvokeOnMainThread(async () =>
            {
                Vibration.Vibrate();

                if (UIState != DriverFoundMainPageState.Instance)
                {
                    await GoToState(DriverFoundMainPageState.Instance);
                }

                // Here the location report starts on the main thread after the state switch,
                // whereas the arrival handler starts it before queuing the UI work.
                UpdateLastKnownLocation(AssignedBookingData.DriverBookingId, false);
                await PopupNavigation.Instance.SafePopAllAsync();
                if (ShouldInformClientForCategoryPromotion(AssignedBookingData))
                {
                    await InformClientForCategoryPromotion(AssignedBookingData.DispatchedTorrizoCategoryId.Value, async () =>
                    {
                        await DialogPopup.Show("dlg_oneminuteaway.png", "YOUR DRIVER IS ONE MINUTE AWAY!");

                    }, async () =>
                    {
                        await GoToState(InitialMainPageState.Instance);
                    });
                }
                else
                {
                    await DialogPopup.Show("dlg_oneminuteaway.png", "YOUR DRIVER IS ONE MINUTE AWAY!");
                }
            });
        }

        /// <summary>
        /// "Started" shows the on-the-way flow in DriverFound; "Created" only confirms the
        /// assignment and refreshes the upcoming trips list; any other status is ignored.
        /// </summary>
        private async Task ProcessAssignedTorrizoDriverBookingAsync(string jsonData)
        {
            var bookingData = JsonConvert.DeserializeObject<AssignedBookingData>(jsonData);
            var bookingStatus = await ApiServices.GetTorrizoBookingStatus(bookingData.DriverBookingId);
            // In this branch the driver name, photo, rating and registration keep the values from
            // the notification JSON; only the fields below are taken from the status.
            if (bookingStatus.Status == "Started")
            {
                bookingData.RequestedTorrizoCategoryId = bookingStatus.RequestedTorrizoCategoryId;
                bookingData.DispatchedTorrizoCategoryId = bookingStatus.DispatchedTorrizoCategoryId;
                bookingData.UserHasAcceptedTorrizoCategoryPromotedCar = bookingStatus.UserHasAcceptedTorrizoCategoryPromotedCar;
                bookingData.CarDescription = bookingStatus.CarDescription;
                bookingData.DriverPhoneNumber = bookingStatus.PhoneNumber;
                bookingData.PaymentMethod = bookingStatus.PaymentMethod;
                bookingData.StripeCardId = bookingStatus.StripeCardId;
                bookingData.PayPalClientMetadataId = bookingStatus.PayPalClientMetadataId;
                bookingData.EstimatedPrice = bookingStatus.EstimatedPrice;
                bookingData.BookLater = bookingStatus.BookLater;
                bookingData.Notes = bookingStatus.Notes;
                AssignedBookingData = bookingData;

                // The accept callback queues the state change and dialog; the decline callback
                // returns to the initial screen after the booking was cancelled.
                if (ShouldInformClientForCategoryPromotion(AssignedBookingData))
                {
                    await InformClientForCategoryPromotion(AssignedBookingData.DispatchedTorrizoCategoryId.Value, () =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await GoToState(DriverFoundMainPageState.Instance);
                            // Both paths prompt with addAsChat true, so PromptForNotes opens an
                            // empty field whatever notes are passed in.
                            await DialogPopup.Show("dlg_ontheway.png", "YOUR DRIVER IS ON THE WAY!", () => PromptForNotesOnMainThread(string.Empty, true));
                        });

                        // Returns at once; the state change and dialog run later on the main
                        // thread.
                        return Task.CompletedTask;
                    }, async () =>
                    {
                        await GoToState(InitialMainPageState.Instance);
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        Vibration.Vibrate();
                        await PopupNavigation.Instance.SafePopAllAsync();
                        await GoToState(DriverFoundMainPageState.Instance);
                        await DialogPopup.Show("dlg_ontheway.png", "YOUR DRIVER IS ON THE WAY!", () => PromptForNotesOnMainThread(AssignedBookingData.Notes, true));
                    });
                }
            }
            else if (bookingStatus.Status == "Created")
            {
                // The booking exists but has not started, so the page state is left alone.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    Vibration.Vibrate();
                    await PopupNavigation.Instance.SafePopAllAsync();
                    await DialogPopup.ShowSuccess("A DRIVER IS ASSIGNED TO YOUR RIDE!");
                });

                // "UPCOMING" tells RefreshTripsEvent subscribers which trip list to reload.
                EventAggregator.GetEvent<RefreshTripsEvent>().Publish("UPCOMING");
            }
        }

        internal void ShowChatOnMainThread(long bookingId)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await ShowChat(bookingId);
            });
        }

        /// <summary>
        /// Needs AssignedBookingData set; "chat_user.png" stands in for a missing driver or client
        /// photo.
        /// </summary>
        private async Task ShowChat(long bookingId)
        {
            var userModel = await ApiServices.GetUserProfile(true);
            var clientPhoto = userModel?.PhotoUrl ?? "chat_user.png";

            // Storing the popup lets CanProcess and ProcessNotification route chat notifications
            // to it while it is open.
            _chatPopup = await ChatPopup.Show(
                bookingId,
                ApiServices,
                AssignedBookingData.Photo ?? "chat_user.png",
                clientPhoto,
                AssignedBookingData.Name,
                () =>
                {
                    // The close callback clears the routing target and resets the message colour
                    // set when notes were sent as chat.
                    _chatPopup = null;
                    MessageColor = DefaultMessageColor;
                }
                );
        }

        internal void PromptForNotesOnMainThread(string existingNotes, bool addAsChat)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await PromptForNotes(existingNotes, addAsChat);
            });
        }

        /// <summary>
        /// With addAsChat the field starts empty and text entered is sent to the driver as a chat
        /// message; otherwise it edits the booking request notes, starting from existingNotes.
        /// </summary>
        private async Task PromptForNotes(string existingNotes, bool addAsChat)
        {
            await BookingNotesPopup.Show(
                addAsChat ? string.Empty : existingNotes,
                async (newNotes) =>
                {
                    // Nothing is sent when both old and new notes are blank, e.g. existing null
                    // and entered "".
                    if (string.IsNullOrWhiteSpace(newNotes) && string.IsNullOrWhiteSpace(existingNotes))
                    {
                        return;
                    }

                    // Nothing is sent when the text is unchanged, e.g. existing "gate 2" and
                    // entered "gate 2" compare equal ordinally.
                    if (string.CompareOrdinal(existingNotes, newNotes) == 0)
                    {
                        return;
                    }

                    await SafeExecute(async () =>
                    {
                        if (addAsChat)
                        {
                            await ApiServices.SendTextMessageAsClient(AssignedBookingData.DriverBookingId, newNotes);
                            // Highlights the message button until the chat popup closes and
                            // ShowChat's callback restores the default colour.
                            MessageColor = Color.FromHex("EB2D63");
                        }
                        else
                        {
                            await ApiServices.UpdateBookingRequestNotes(new UpdateBookingRequestNotesModel
                            {
                                BookingRequestId = AssignedBookingData.BookingRequestId,
                                Notes = newNotes
                            });

                            AssignedBookingData.Notes = newNotes;
                            // The notes were changed on the existing object, so SetProperty would
                            // not fire; the change is raised by hand.
                            RaisePropertyChanged(nameof(AssignedBookingData));
                        }
                    });
                });
        }
        /// <summary>
        /// Reports the device's last-known position with a UTC timestamp; bookingId may be null and
        /// appLaunch is true only from OnNavigatedTo. A missing position or a failed call only
        /// stops the report.
        /// </summary>
        private async Task UpdateLastKnownLocation(long? bookingId, bool appLaunch)
        {
            try
            {
                var location = await GeolocationServiceHelper.GetSafeLastKnownLocationAsync();

                if (location == null)
                {
                    return;
                }

                var userPosition = new LatLng
                {
                    Lat = location.Latitude,
                    Lng = location.Longitude
                };

                // Called through the IClientService interface that ApiServices implements.
                await ((IClientService)ApiServices).UpdateLastKnownLocation(new UpdateLastKnownLocationBindingModel
                {
                    BookingId = bookingId,
                    Position = userPosition,
                    Timestamp = DateTime.UtcNow,
                    AppLaunch = appLaunch
                });
            }
            catch (Exception exception)
            {
                TrackError(exception);
            }
        }

        /// <summary>
        /// Stops the driver refresh timer when leaving the page so it no longer touches the map,
        /// then lets the current state react.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Disposing the subscription here means StartDriversRefresh must be called again for
            // the timer to resume.
            DisposeObservables();
            UIState?.OnNavigatedFrom(parameters);
        }

        /// <summary>
        /// If the current state reports that it handled the navigation, everything below is
        /// skipped, including recentering and parameter handling.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only a true result stops processing; false or no state continues.
            if (UIState?.OnNavigatedTo(parameters) == true)
            {
                return;
            }

            RecenterTo = null;
            // Clearing RecenterTo and passing null centres the map on the device's last-known
            // location.
            RecenterCommand.Execute(null);

            // Only a fresh navigation resets the page to the initial state and starts the
            // background loading; returning from another page keeps the current state.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                // Not awaited, so the parameter handling below runs while the initial state is
                // entering.
                GoToState(InitialMainPageState.Instance);

                // Runs off the calling thread; errors in any step are tracked and end the
                // remaining steps.
                Task.Run(async () =>
                {
                    try
                    {
                        await PassengerService.Initialize();

                        // Favourites load first and alone; the token refresh, recent locations and
                        // points of interest then run together.
                        await RefreshFavoriteLocationsAsync(false);

                        await Task.WhenAll(
                            PassengerService.RefreshFirebaseTokenAsync(),
                            RefreshRecentLocationsAsync(),
                            RefreshPointsOfInterestAsync());

                        // Picks the first tab with content: points of interest 2, then favourites
                        // 1, else 0, counting a lone Empty or Error placeholder as empty.
                        if (!IsLocationListEmpty(PointsOfInterest))
                        {
                            SelectedTabIndex = 2;
                            IsPointsOfInterestBusy = false; //hack to trigger visibility change for the pois state
                        }
                        else if (!IsLocationListEmpty(FavoriteLocations))
                        {
                            SelectedTabIndex = 1;
                        }
                        else
                        {
                            SelectedTabIndex = 0;
                        }

                        // A DriverBookingId of 0, like a missing booking, is sent as null.
                        await UpdateLastKnownLocation(AssignedBookingData?.DriverBookingId == 0 ? null : AssignedBookingData?.DriverBookingId,true);
                    }
                    catch (Exception exception)
                    {
                        TrackError(exception);
                    }
                });
            }

            if (parameters.ContainsKey("BookMode"))
            {
                BookMode = parameters.GetValue<BookMode>("BookMode");
            }

            // A target state may arrive with its own nested parameters; SeenFoodWalkThrough is
            // stored before the switch so the entering state reads the new value.
            if (parameters.ContainsKey("IMainPageState"))
            {
                var state = parameters.GetValue<IMainPageState>("IMainPageState");
                var navigationParameters = parameters.ContainsKey("NavigationParameters") ?
                    parameters.GetValue<NavigationParameters>("NavigationParameters") :
                    new NavigationParameters();

                if (parameters.ContainsKey("SeenFoodWalkThrough"))
                {
                    // The setter persists the flag and raises both food properties.
                    SeenFoodWalkThrough = parameters.GetValue<bool>("SeenFoodWalkThrough");
                }

                GoToState(state, navigationParameters);
            }

            // A push notification takes precedence; the client status is restored only when no
            // notification was passed.
            if (parameters.ContainsKey("FirebasePushNotificationDataEventArgs"))
            {
                var eventData = parameters.GetValue<IDictionary<string, object>>("FirebasePushNotificationDataEventArgs");

                _processNotificationCommand.Execute(eventData);
            }
            else if (parameters.ContainsKey("ClientStatusViewModel"))
            {
                var clientStatus = parameters.GetValue<ClientStatusViewModel>("ClientStatusViewModel");

                _restoreClientStatusCommand.Execute(clientStatus);
            }
        }

        /// <summary>
        /// [Empty] and [Error] count as empty; [a] and [Empty, a] do not.
        /// </summary>
        private bool IsLocationListEmpty(ObservableRangeCollection<AddressLink> items)
        {
            return items.Count == 0 || (items.Count == 1 && (items[0] == AddressLink.Empty || items[0] == AddressLink.Error));
        }

        /// <summary>
        /// Navigation that is not a back press always proceeds; a back press proceeds only when the
        /// current state's OnBackButtonPressed returns true, so UIState must be set at that point.
        /// </summary>
        public bool CanNavigate(INavigationParameters parameters)
        {
            // a pages can be confirmed to leave if 
            // the user presses the back button
            // or
            // the page stops the hardware back button event
            return !parameters.GetValue<bool>("__BackButtonPressed") || UIState.OnBackButtonPressed();
        }

        /// <summary>
        /// Delegates to the current state; with no state set the result is null instead of a
        /// completed task.
        /// </summary>
        public Task HandlePinClicked(PinClickedEventArgs args)
        {
            return UIState?.HandlePinClicked(args);
        }

        /// <summary>
        /// Builds "road number, city" from geocoding components: route "High Street", number "12",
        /// locality "Town" gives "High Street 12, Town", and no number gives "High Street, Town".
        /// </summary>
        internal string GetDisplayAddress(Rensaria.Services.Google.Maps.Geocoding.Result result)
        {
            try
            {
                var road = result.AddressComponents.First(x => x.Types.Contains("route")).LongName;
                var number = result.AddressComponents.FirstOrDefault(x => x.Types.Contains("street_number"))?.LongName;
                var city = result.AddressComponents.First(x => x.Types.Contains("locality")).LongName;

                return road + (string.IsNullOrWhiteSpace(number) ? "" : " " + number) + ", " + city;
            }
            catch
            {
                // A result without a route or locality component makes First throw, and the
                // formatted address is used instead.
                return result.FormattedAddress;
            }
        }

        /// <summary>
        /// Rebuilds the page after launch from the server's view of the client: a pending request
        /// resumes the driver search, a booking resumes DriverFound or OnTrip; other resource types
        /// change nothing.
        /// </summary>
        internal async Task RestoreFromClientStatusAsync(ClientStatusViewModel clientStatus)
        {
            // For a request, the shared BookingRequest is refilled before entering the search
            // state, which works from it.
            if (clientStatus.ResourceType == "TorrizoBookingRequest")
            {
                var model = JsonConvert.DeserializeObject<AssignedBookingData>(clientStatus.JsonData);

                BookingRequest.RequestId = model.BookingRequestId;
                BookingRequest.TorrizoCategoryId = model.RequestedTorrizoCategoryId;
                BookingRequest.PickupLocationViewModel = model.PickupLocation;
                BookingRequest.DropoffLocationViewModel = model.DropoffLocation;

                await GoToState(DriverSearchMainPageState.Instance);
            }
            else if (clientStatus.ResourceType == "TorrizoBooking")
            {
                // Category, payment, price and notes are taken from the live booking status; the
                // rest comes from the stored JSON.
                var bookingData = JsonConvert.DeserializeObject<AssignedBookingData>(clientStatus.JsonData);
                var bookingStatus = await ApiServices.GetTorrizoBookingStatus(bookingData.DriverBookingId);

                bookingData.RequestedTorrizoCategoryId = bookingStatus.RequestedTorrizoCategoryId;
                bookingData.DispatchedTorrizoCategoryId = bookingStatus.DispatchedTorrizoCategoryId;
                bookingData.UserHasAcceptedTorrizoCategoryPromotedCar = bookingStatus.UserHasAcceptedTorrizoCategoryPromotedCar;
                bookingData.PaymentMethod = bookingStatus.PaymentMethod;
                bookingData.StripeCardId = bookingStatus.StripeCardId;
                bookingData.PayPalClientMetadataId = bookingStatus.PayPalClientMetadataId;
                bookingData.EstimatedPrice = bookingStatus.EstimatedPrice;
                bookingData.BookLater = bookingStatus.BookLater;
                bookingData.Notes = bookingStatus.Notes;

                AssignedBookingData = bookingData;
                // Only status "OnRide" resumes the trip view; every other status resumes
                // DriverFound.
                IMainPageState stateToGo = clientStatus.Status != "OnRide" ?
                    DriverFoundMainPageState.Instance :
                    OnTripMainPageState.Instance;

                await GoToState(stateToGo);

                // The promotion question is asked again only in DriverFound; accepting does
                // nothing more, declining returns to the initial screen.
                if (stateToGo == DriverFoundMainPageState.Instance && ShouldInformClientForCategoryPromotion(AssignedBookingData))
                {
                    await InformClientForCategoryPromotion(AssignedBookingData.DispatchedTorrizoCategoryId.Value,
                        () => { return Task.CompletedTask; },
                        async () => { await GoToState(InitialMainPageState.Instance); });
                }
            }
        }

        /// <summary>
        /// All four must hold; e.g. requested 3, dispatched 5, not yet accepted and not book-later
        /// gives true, while dispatched null or equal to the requested category gives false.
        /// </summary>
        private bool ShouldInformClientForCategoryPromotion(AssignedBookingData data) =>
            !data.BookLater
            && data.DispatchedTorrizoCategoryId != null
            && data.DispatchedTorrizoCategoryId != data.RequestedTorrizoCategoryId
            && !data.UserHasAcceptedTorrizoCategoryPromotedCar;

        /// <summary>
        /// Builds the category-swap popup from the dispatched category and the booking's estimated
        /// price, then shows it on the main thread after closing other popups; the popup cannot be
        /// dismissed by tapping outside it.
        /// </summary>
        private async Task InformClientForCategoryPromotion(long categoryId, Func<Task> onAcceptCallback, Func<Task> onDeclineCallback)
        {
            var categoryModel = await PassengerService.GetCarServiceFamily(categoryId);
            decimal estimatedPrice = AssignedBookingData.EstimatedPrice.GetValueOrDefault();
            // Math.Round on a decimal rounds halves to even: 12.5 shows " ~ €12", 13.5 shows " ~
            // €14", and a missing price shows " ~ €0".
            var estimatedPriceStr = $" ~ €{Math.Round(estimatedPrice, 0):F0}";
            var popupPage = new ConfirmCategorySwapPopup()
            {
                CloseWhenBackgroundIsClicked = false,
                CategoryName = categoryModel.Description,
                CategoryPrice = estimatedPriceStr,
                CategoryImageSource = System.IO.Path.Combine(_imageCachePath, $"carclass_{categoryModel.Name.ToLowerInvariant()}.png"),
                AcceptCommand = new DelegateCommand(async () =>
                {
                    await SafeExecuteAsync(async () =>
                    {
                        await ApiServices.AcceptTorrizoCategoryPromotion(AssignedBookingData.DriverBookingId);
                        // The swap is accepted on the server before the popups close and the
                        // accept callback runs.
                        await PopupNavigation.Instance.SafePopAllAsync();

                        if (onAcceptCallback != null)
                        {
                            await onAcceptCallback();
                        }
                    });
                }),
                DeclineCommand = new DelegateCommand(async () =>
                {
                    // Declining asks for confirmation; "Yes" cancels the booking and runs the
                    // decline callback.
                    await ConfirmationPopup.Show("Are you sure you want to cancel your driver booking ?", "Yes", "No",
                        async () =>
                        {
                            await SafeExecuteAsync(async () =>
                            {
                                await ((IClientService)ApiServices).CancelTorrizoBooking(AssignedBookingData.DriverBookingId);
                                await PopupNavigation.Instance.SafePopAllAsync();

                                if (onDeclineCallback != null)
                                {
                                    await onDeclineCallback();
                                }
                            });
                        },
                        async () =>
                        {
                            // "No" pops every popup, the category popup among them, without
                            // cancelling anything.
                            await PopupNavigation.Instance.SafePopAllAsync();
                        });
                })
            };

            // The popup is built off the main thread but shown on it; this method returns before
            // it appears.
            Device.BeginInvokeOnMainThread(async () =>
            {
                Vibration.Vibrate();
                await PopupNavigation.Instance.SafePopAllAsync();
                await PopupNavigation.Instance.PushAsync(popupPage);
            });
        }

        /// <summary>
        /// Needs Map and enabled location services. It centres on the given position or the
        /// last-known location, with a 0.5 km radius unless RecenterDistance is set.
        /// </summary>
        private async Task RecenterLocationAsync(LatLng position)
        {
            if (Map == null)
            {
                return;
            }

            if (!_locationServiceManager.IsEnabled)
            {
                await DialogPopup.ShowWarning("Ooops !", "Your GPS seems to be disabled, please enable it.", "OK");
                return;
            }

            var mapPosition = new Position();

            // With no position given and no last-known location, mapPosition stays the default
            // Position of latitude 0 and longitude 0.
            if (position != null)
            {
                mapPosition = new Position(position.Lat, position.Lng);
            }
            else
            {
                var location = await GeolocationServiceHelper.GetSafeLastKnownLocationAsync();

                if (location != null)
                {
                    mapPosition = new Position(location.Latitude, location.Longitude);
                }
            }

            // Radius of the visible region around the centre, e.g. 0.5 km spans about 1 km across.
            var distance = Distance.FromKilometers(0.5);

            if (RecenterDistance.HasValue)
            {
                distance = RecenterDistance.Value;
            }

            // The span is computed here and only the camera move is queued on the main thread.
            var mapSpan = MapSpan.FromCenterAndRadius(mapPosition, distance);

            Device.BeginInvokeOnMainThread(() =>
            {
                Map.MoveToRegion(mapSpan, animate: true);
            });
        }

        /// <summary>
        /// Returns only coordinates, with no name or address; when no position is known it throws
        /// BusinessException with code "LOCATION_ERROR" instead of returning null.
        /// </summary>
        internal async Task<TorrizoLocationViewModel> GetCurrentLocationAsync()
        {
            var location = await GeolocationServiceHelper.GetSafeLastKnownLocationAsync();
            if (location == null)
            {
                throw new BusinessException("LOCATION_ERROR", "An error has occured while querying for your location.");
            }

            return new TorrizoLocationViewModel
            {
                Geography = new LatLng
                {
                    Lat = location.Latitude,
                    Lng = location.Longitude
                }
            };
        }


        /// <summary>
        /// Draws only the first route's overview; returns null for a missing response or one with
        /// no routes.
        /// </summary>
        internal Polyline CreatePolyline(GoogleMapsDirections route)
        {
            if (route == null || route.Routes.Count == 0)
            {
                return null;
            }

            var polyline = new Polyline();

            // The overview polyline is an encoded point string; each decoded point becomes one map
            // position.
            var decodedPolyline = GoogleMapsHelpers.DecodeWithoutTimestamps(route.Routes[0].OverviewPolyline.Points);
            foreach (var point in decodedPolyline)
            {
                polyline.Positions.Add(new Position(point.Lat, point.Lng));
            }

            polyline.IsClickable = false;
            polyline.StrokeColor = Color.Black;
            polyline.StrokeWidth = 2;
            return polyline;
        }

        /// <summary>
        /// Stops a second driver update from starting while one is in progress; the finally block
        /// of UpdateDriverLocationAsync clears it.
        /// </summary>
        private bool _isUpdatingDriver;

        /// <summary>
        /// Reloads the booking, moves or creates the driver pin and, depending on mode, redraws the
        /// route to pickup or dropoff. All map changes are collected first and applied in one
        /// main-thread call.
        /// </summary>
        internal async Task UpdateDriverLocationAsync(string mode)
        {
            if (_isUpdatingDriver)
            {
                return;
            }

            try
            {
                _isUpdatingDriver = true;

                var booking = await ApiServices.GetTorrizoBookingStatus(AssignedBookingData.DriverBookingId);

                // Statuses outside Created to OnRide leave the map untouched; the flag is still
                // cleared by the finally block.
                if (booking.TorrizoBookingStatus > TorrizoBookingStatus.OnRide || booking.TorrizoBookingStatus < TorrizoBookingStatus.Created)
                {
                    return;
                }

                var mainThreadActions = new List<Action>();
                // The bearing string is parsed with the invariant culture, so "87.5" reads the
                // same on every device locale.
                var bearing = float.Parse(booking.BearingInfo, CultureInfo.InvariantCulture);
                var driverLocation = booking.DriverPosition;

                // The driver pin is found by its label; more than one matching pin makes
                // SingleOrDefault throw, which the catch below tracks.
                var driverPin = Map.Pins.SingleOrDefault(x => x.Label == "THE_DRIVER");

                // A newly created pin gets no rotation; the bearing is applied only when an
                // existing pin is moved.
                if (driverPin == null)
                {
                    driverPin = new Pin()
                    {
                        Label = "THE_DRIVER",
                        IsVisible = true,
                        Icon = BitmapDescriptorFactory.FromView(new CarPinView("car_icon.png", 18.0, 38.0, Color.Transparent)),
                        Position = new Position(driverLocation.Lat, driverLocation.Lng)
                    };

                    mainThreadActions.Add(() => Map.Pins.Add(driverPin));
                }
                else
                {
                    // The pin is captured now but changed only when the queued actions run on the
                    // main thread.
                    mainThreadActions.Add(() =>
                    {
                        driverPin.IsVisible = true;
                        driverPin.Position = new Position(driverLocation.Lat, driverLocation.Lng);
                        driverPin.Rotation = bearing;
                    });
                }

                // mode is a state class name; any other value updates only the driver pin.
                if (mode == nameof(DriverFoundMainPageState))
                {
                    mainThreadActions.AddRange(await UpdateForDriverFoundPageStateAsync(driverLocation));
                }
                else if (mode == nameof(OnTripMainPageState))
                {
                    mainThreadActions.AddRange(await UpdateForOnTripMainPageStateAsync(driverLocation));
                }

                // Applying everything in one queued call keeps pin and route changes together on
                // the UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    mainThreadActions.ForEach(x => x.Invoke());
                });
            }
            catch (Exception exception)
            {
                TrackError(exception);
            }
            finally
            {
                _isUpdatingDriver = false;
            }
        }

        /// <summary>
        /// Draws the route from the driver to the pickup and labels the pickup pin with the route
        /// duration; returns no actions when no usable directions exist.
        /// </summary>
        private async Task<IEnumerable<Action>> UpdateForDriverFoundPageStateAsync(LatLng driverLocation)
        {
            // Directions are requested only while DirectionsToPickup is null; after that the
            // stored route, with the same points and duration, is reused.
            if (AssignedBookingData.DirectionsToPickup == null)
            {
                AssignedBookingData.DirectionsToPickup = await GoogleMapsService.GetDirections(
                                                         driverLocation,
                                                         AssignedBookingData.PickupLocation.Geography);
            }

            if (AssignedBookingData.DirectionsToPickup == null || AssignedBookingData.DirectionsToPickup.Status != "OK")
            {
                return Enumerable.Empty<Action>();
            }

            var mainThreadActions = new List<Action>();
            var route = AssignedBookingData.DirectionsToPickup.Routes[0];
            // Duration is the sum of the leg durations in seconds, e.g. legs of 300 and 120 give
            // 420, shown on the pin as "420".
            var duration = route.Legs.Sum(l => l.Duration.Value);
            var points = GoogleMapsHelpers.DecodeWithoutTimestamps(route.OverviewPolyline.Points).Select(x => new Position(x.Lat, x.Lng)).ToList();

            // Routes that decode to two points or fewer draw nothing; otherwise the last point is
            // taken as the pickup position.
            if (points.Count > 2)
            {
                var pickupPosition = points[points.Count - 1];
                var driverPolyline = Map.Polylines.SingleOrDefault(x => (string)x.Tag == "THE_DRIVER");

                if (driverPolyline == null)
                {
                    driverPolyline = new Polyline()
                    {
                        IsClickable = false,
                        StrokeColor = Color.Black,
                        StrokeWidth = 2,
                        Tag = "THE_DRIVER"
                    };

                    foreach (var position in points)
                    {
                        driverPolyline.Positions.Add(position);
                    }

                    // First draw: adds a pickup pin only when none labelled TRIP_PICKUP_PIN
                    // exists, then adds the new polyline.
                    mainThreadActions.Add(() =>
                    {
                        var pickupPin = Map.Pins.SingleOrDefault(x => x.Label == "TRIP_PICKUP_PIN");

                        if (pickupPin == null)
                        {
                            Map.Pins.Add(BindingPinView.CreateDriverPickupPin(_assetHelper, pickupPosition, duration.ToString()));
                        }

                        Map.Polylines.Add(driverPolyline);
                    });
                }
                else
                {
                    // just shrink polyline
                    mainThreadActions.Add(() =>
                    {
                        var driverPickupPin = Map.Pins.SingleOrDefault(x => x.Label == "TRIP_PICKUP_PIN");

                        if (driverPickupPin != null)
                        {
                            driverPickupPin.Icon = BindingPinView.GetBindingView("pickup.png", duration.ToString());
                        }

                        // The existing polyline is emptied and refilled in place, so the map keeps
                        // the same object tagged "THE_DRIVER".
                        while (driverPolyline.Positions.Count != 0)
                        {
                            driverPolyline.Positions.RemoveAt(0);
                        }

                        foreach (var position in points)
                        {
                            driverPolyline.Positions.Add(position);
                        }
                    });
                }
            }

            return mainThreadActions;
        }

        /// <summary>
        /// The on-trip counterpart: it draws the route to the dropoff and turns the duration into a
        /// clock-time ETA for the dropoff pin and the on-trip state.
        /// </summary>
        private async Task<IEnumerable<Action>> UpdateForOnTripMainPageStateAsync(LatLng driverLocation)
        {
            if (AssignedBookingData.DirectionsToDropoff == null)
            {
                AssignedBookingData.DirectionsToDropoff = await GoogleMapsService.GetDirections(
                                                          driverLocation,
                                                          AssignedBookingData.DropoffLocation.Geography);
            }

            if (AssignedBookingData.DirectionsToDropoff == null || AssignedBookingData.DirectionsToDropoff.Status != "OK")
            {
                return Enumerable.Empty<Action>();
            }

            var mainThreadActions = new List<Action>();
            var route = AssignedBookingData.DirectionsToDropoff.Routes[0];
            var duration = route.Legs.Sum(l => l.Duration.Value);
            // Local time plus duration, formatted as 24-hour "HH:mm"; at 14:05 with 1260 seconds
            // the ETA reads "14:26".
            string eta = (DateTime.Now + TimeSpan.FromSeconds(duration)).ToString("HH:mm");

            // The ETA is written to the state only while it is OnTripMainPageState.
            if(UIState is OnTripMainPageState state) state.EstimatedTimeOfArrival = eta;

            var points = GoogleMapsHelpers.DecodeWithoutTimestamps(route.OverviewPolyline.Points).Select(x => new Position(x.Lat, x.Lng)).ToList();

            if (points.Count > 2)
            {
                var dropoffPosition = points[points.Count - 1];
                var driverPolyline = Map.Polylines.SingleOrDefault(x => (string)x.Tag == "THE_DRIVER");

                if (driverPolyline == null)
                {
                    driverPolyline = new Polyline()
                    {
                        IsClickable = false,
                        StrokeColor = Color.Black,
                        StrokeWidth = 2,
                        Tag = "THE_DRIVER"
                    };

                    foreach (var position in points)
                    {
                        driverPolyline.Positions.Add(position);
                    }

                    mainThreadActions.Add(() => Map.Polylines.Add(driverPolyline));
                }

                // Runs on every update: hides a visible pickup pin, moves or creates the dropoff
                // pin with the ETA and refills the polyline, including one just created above.
                mainThreadActions.Add(() =>
                {
                    var pickupPin = Map.Pins.SingleOrDefault(x => x.Label == "TRIP_PICKUP_PIN" && x.IsVisible);

                    if (pickupPin != null)
                    {
                        pickupPin.IsVisible = false;
                    }

                    var dropoffPin = Map.Pins.SingleOrDefault(x => x.Label == "TRIP_DROPOFF_PIN");

                    if (dropoffPin != null)
                    {
                        dropoffPin.Icon = BindingPinView.GetTripDropoffBindingView(eta);
                        dropoffPin.Position = dropoffPosition;
                    }
                    else
                    {
                        Map.Pins.Add(BindingPinView.CreateTripDropoffPin(_assetHelper, dropoffPosition, eta));
                    }

                    while (driverPolyline.Positions.Count != 0)
                    {
                        driverPolyline.Positions.RemoveAt(0);
                    }

                    foreach (var position in points)
                    {
                        driverPolyline.Positions.Add(position);
                    }
                });
            }

            return mainThreadActions;
        }

        /// <summary>
        /// Changes the running booking's payment method on the server first and then locally; on
        /// failure the local data is left unchanged, an error dialog is shown and false is
        /// returned.
        /// </summary>
        internal async Task<bool> ChangePaymentMethodImplAsync(PaymentMethodViewModel paymentMethod)
        {
            try
            {
                IsBusy = true;

                var extPaymentMethod = paymentMethod.PaymentMethodType;
                // Only a credit card sends its card id and only PayPal sends the PayPal metadata
                // id; other methods send empty strings for both.
                var stripeCardId = extPaymentMethod == PaymentMethodExtended.CreditCard ? paymentMethod.CardInfo.Id : string.Empty;
                var payPalClientMetadataId = extPaymentMethod == PaymentMethodExtended.PayPal ? CrossPayPalManager.Current.ClientMetadataId : string.Empty;

                await ApiServices.UpdateBookingPaymentMethod(new UpdateBookingRequestPaymentMethod
                {
                    BookingId = AssignedBookingData.DriverBookingId,
                    PaymentMethod = extPaymentMethod,
                    StripeCardId = stripeCardId,
                    PayPalClientMetadataId = payPalClientMetadataId
                });

                // Updated in place after the server accepts, so the change is raised by hand.
                AssignedBookingData.PaymentMethod = extPaymentMethod;
                AssignedBookingData.StripeCardId = stripeCardId;
                AssignedBookingData.PayPalClientMetadataId = payPalClientMetadataId;
                RaisePropertyChanged(() => AssignedBookingData);

                return true;
            }
            catch (Exception exception)
            {
                await DialogPopup.ShowError("Error", exception.Message, "Ok");
            }
            finally
            {
                IsBusy = false;
            }

            return false;
        }

        /// <summary>
        /// Sends the new dropoff for the assigned booking, then stores it locally; failures show an
        /// error dialog and return false.
        /// </summary>
        internal async Task<bool> UpdateDroffLocationImpl(TorrizoLocationViewModel location)
        {
            try
            {
                IsBusy = true;

                await ApiServices.UpdateDroffLocationByBookingId(new Rensaria.Services.Models.UpdateDroffLocationByBookingIdBindingModel
                {
                    PlaceId = location.PlaceId,
                    Address = location.Address,
                    Location = location.Geography,
                    BookingId = AssignedBookingData.DriverBookingId
                });

                // The location object is stored on the existing booking data; the cached
                // DirectionsToDropoff is not touched here.
                AssignedBookingData.DropoffLocation = location;

                return true;
            }
            catch (Exception exception)
            {
                await DialogPopup.ShowError("Error", exception.Message, "Ok");
            }
            finally
            {
                IsBusy = false;
            }

            return false;
        }

        /// <summary>
        /// Both parts run on the main thread; pins are only hidden while polylines are removed, so
        /// the next driver update creates a new "THE_DRIVER" polyline.
        /// </summary>
        public void ClearMap(bool clearPins = true, bool clearPolylines = true)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (clearPins)
                {
                    // we cannot remove the pins or the tag would be lost
                    foreach (var pin in Map.Pins)
                    {
                        pin.IsVisible = false;
                    }
                }

                if (clearPolylines) 
                {
                    // Removes every polyline, the driver route included.
                    Map.Polylines.Clear();
                }
            });
        }

        /// <summary>
        /// Adds on the calling thread, unlike ClearMap, which queues its work.
        /// </summary>
        public void AddPolyline(Polyline polyline)
        {
            Map.Polylines.Add(polyline);
        }

        /// <summary>
        /// Repaints the map for a chosen car category: finds the shortest pickup time among drivers
        /// offering it, tells the caller whether any exist, labels the pickup pin with that time
        /// and recolours every driver pin.
        /// </summary>
        public void UpdateMapForCategoryChange(long carCategoryId, Action<bool> updateHasDrivers)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Drivers count when any of their promotions is active for the requested
                    // category and they have a pickup time; e.g. times 240 and 180 give 180, and
                    // none give null.
                    var min = Map.Pins
                    .Where(x => (x.Tag as PinContext)?.Type == PinType.Driver)
                    .Select(x => x.Tag as PinContext)
                    .ToList()
                    .Select(x => x.Driver)
                    .Where(x => x.TorrizoCategoryPromotions.Any(p => p.RequestedId == carCategoryId && p.Active))
                    .Where(x => x.EstimatedTimeToPickup != null)
                    .Select(x => x.EstimatedTimeToPickup)
                    .Min();

                    // Reports true only when at least one matching driver has a pickup time.
                    updateHasDrivers?.Invoke(min != null);

                    // Address text is shortened to MaxAddressLength before it goes on the pin; a
                    // missing name gives an empty string.
                    var address = Truncate(BookingRequest?.PickupLocationViewModel?.Name, MaxAddressLength, "...");

                    foreach (var pin in Map.Pins)
                    {
                        var pinContext = pin.Tag as PinContext;

                        if (pinContext == null)
                        {
                            continue;
                        }

                        if (pinContext.Type == PinType.Pickup)
                        {
                            pin.IsVisible = true;
                            // Seconds become minutes rounded half up: 150 gives 2.5 + 0.5 = 3, 89
                            // gives 1; with no time the pin shows "-".
                            pin.Icon = BindingPinView.GetDropoffDescriptor("pickup.png", address + " >", min == null ? "-" : $"{(int)(min.Value / 60d + 0.5):F0}");
                        }

                        if (pinContext.Type == PinType.Driver)
                        {
                            // Drivers offering the category get the active car image, all others
                            // the inactive one.
                            var icon = pinContext.Driver.TorrizoCategoryPromotions.Any(p => p.RequestedId == carCategoryId && p.Active) ? ActiveCarImage : InactiveCarImage;

                            pin.IsVisible = true;
                            pin.Icon = BitmapDescriptorFactory.FromView(new CarPinView(icon, DriverImageSize.Width, DriverImageSize.Height, Color.Transparent));
                        }
                        else if (pinContext.Type == PinType.Empty)
                        {
                            pin.IsVisible = false;
                        }
                    }
                }
                catch (Exception exception)
                {
                    TrackError(exception);
                }
            });
        }

        public void AddDriverPin(PinContext ctx)
        {
            
        }

        public void RemoveDriverPin()
        {
        }
        /// <summary>
        /// Read by RefreshDriversAsync, which does nothing while it is false, and copied onto
        /// driver pin visibility.
        /// </summary>
        private bool _showDrivers = true;

        /// <summary>
        /// The flag is set at once; pin visibility changes when the queued main-thread action runs.
        /// </summary>
        public void ShowDriverPins()
        {
            _showDrivers = true;
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
            {
                foreach (var pin in Map.Pins.Where(x => (x.Tag as PinContext)?.Type == PinType.Driver))
                {
                    pin.IsVisible = _showDrivers;
                }
            });
        }

        public void HideDriverPins()
        {
            _showDrivers = false;
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
            {
                foreach (var pin in Map.Pins.Where(x => (x.Tag as PinContext)?.Type == PinType.Driver))
                {
                    pin.IsVisible = _showDrivers;
                }
            });
        }
        /// <summary>
        /// Shortens an address for a pin label: null or empty gives "", the text after the last
        /// comma is dropped, and text still at or over the limit keeps only its two ends around the
        /// ellipsis.
        /// </summary>
        private string Truncate(string text, int length, string ellipsis)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            // "Long Street Name Number Forty Two, City" becomes "Long Street Name Number Forty
            // Two", which is 33 characters long.
            var indexOfComma = text.LastIndexOf(',');

            if (indexOfComma != -1)
            {
                text = text.Substring(0, indexOfComma);
            }

            // Strictly shorter than length is returned whole; text of exactly length is still
            // shortened.
            if (text.Length < length)
            {
                return text;
            }

            // With length 30, the 33-character example keeps 15 characters from each end: "Long
            // Street Nam...umber Forty Two".
            var mid = length / 2;
            return text.Substring(0, mid) + ellipsis + text.Substring(text.Length - mid, mid);
        }

        /// <summary>
        /// Needs BookingRequest.PickupLocationViewModel set. A new pin is added on the calling
        /// thread, while an existing one is moved, shown and relabelled on the main thread.
        /// </summary>
        public void SetPickupPin(Position position, string eta)
        {
            var truncatedAddressName = Truncate(BookingRequest.PickupLocationViewModel.Name, MaxAddressLength, "...");
            var pin = Map.Pins.SingleOrDefault(x => (x.Tag as PinContext)?.Type == PinType.Pickup);

            // The pickup pin is found by its PinContext type, not by label, so a hidden pin from
            // ClearMap is reused.
            if (pin == null)
            {
                pin = new Pin
                {
                    Label = PickupPinTag,
                    Tag = new PinContext { Type = PinType.Pickup },
                    Position = position,
                    Icon = BitmapDescriptorFactory.FromView(
                        BindingPinView.CreatePlaceWithTimePinView(_assetHelper, "pickup.png",
                            truncatedAddressName + " >", eta))
                };

                Map.Pins.Add(pin);
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    pin.IsVisible = true;
                    pin.Position = position;
                    pin.Icon = BitmapDescriptorFactory.FromView(
                        BindingPinView.CreatePlaceWithTimePinView(_assetHelper, "pickup.png",
                            truncatedAddressName + " >", eta));
                });
            }
        }

        /// <summary>
        /// The pin is looked up on the calling thread; only the hiding is queued.
        /// </summary>
        public void HidePickupPin()
        {
            var pin = Map.Pins.SingleOrDefault(x => (x.Tag as PinContext)?.Type == PinType.Pickup);
            if (pin == null)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() => pin.IsVisible = false);
        }

        /// <summary>
        /// The matching pins are listed on the calling thread and then shown or hidden together on
        /// the main thread.
        /// </summary>
        public void ShowOrHidePickupAndDropoffPins(bool show)
        {
            var pins = Map.Pins
                .Where(x =>
                {
                    var ctx = x.Tag as PinContext;
                    return ctx != null && (ctx.Type == PinType.Pickup || ctx.Type == PinType.Dropoff);
                })
                .ToList();

            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var pin in pins)
                {
                    pin.IsVisible = show;
                }
            });
        }

        /// <summary>
        /// Mirrors SetPickupPin for the dropoff; needs BookingRequest.DropoffLocationViewModel set.
        /// </summary>
        public void SetDropoffPin(Position position, string timeText)
        {
            var pin = Map.Pins.SingleOrDefault(x => (x.Tag as PinContext)?.Type == PinType.Dropoff);
            var truncatedAddressName = Truncate(BookingRequest.DropoffLocationViewModel.Name, MaxAddressLength, "...");

            if (pin == null)
            {
                pin = new Pin
                {
                    Label = DropoffPinTag,
                    Tag = new PinContext { Type = PinType.Dropoff },
                    Position = position,
                    Icon = BitmapDescriptorFactory.FromView(
                        BindingPinView.CreatePlaceWithTimePinView(_assetHelper, "dropoff.png",
                            truncatedAddressName + " >",  timeText))
                };

                Map.Pins.Add(pin);
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    pin.IsVisible = true;
                    pin.Position = position;
                    pin.Icon = BitmapDescriptorFactory.FromView(
                        BindingPinView.CreatePlaceWithTimePinView(_assetHelper, "dropoff.png",
                            truncatedAddressName + " >",  timeText));
                });
            }
        }

        /// <summary>
        /// Character limit used by Truncate for pickup and dropoff pin labels.
        /// </summary>
        public const int MaxAddressLength = 30;
        public const int MaxRadiusInMeters = 30000;
        public const string PickupPinTag = "PICKUP";
        public const string DropoffPinTag = "DROPOFF";
        public const string ActiveCarImage = "car_active.png";
        public const string InactiveCarImage = "car_inactive.png";

        async public Task UpdateDriversEstimatedTimesAsync()
        {
            if(BookingRequest?.PickupLocationViewModel == null)
            {
                return;
            }

            // The driver objects are the ones held in the pin tags, so setting a time here updates
            // the pins' data in place.
            var drivers = Map.Pins
                .Where(x => (x.Tag as PinContext)?.Type == PinType.Driver)
                .Select(x => x.Tag as PinContext)
                .ToList()
                .Select(x => x.Driver).ToList();

            // Only drivers without a time get directions, so times already filled by the server or
            // an earlier pass are kept. The value is the average across returned routes of each
            // route's summed leg seconds. When directions come back null or with no route, the time
            // stays null.
            foreach(var driver in drivers.Where(x => !x.EstimatedTimeToPickup.HasValue))
            {
                // Directions run from the pickup to the driver, one request per driver, one after
                // another.
                var directions = await GoogleMapsService.GetDirections(BookingRequest.PickupLocationViewModel.Geography, driver.LatLng);
                driver.EstimatedTimeToPickup = directions?.Routes?.Average(r => (double?)r.Legs.Sum(l => l.Duration.Value));
            }
        }

        /// <summary>
        /// Same query as in UpdateMapForCategoryChange: the shortest pickup time among drivers with
        /// an active promotion for the category, or null when none has one.
        /// </summary>
        public double? GetMinimumEstimatedTime(long carCategoryId)
        {
            return Map.Pins
                .Where(x => (x.Tag as PinContext)?.Type == PinType.Driver)
                .Select(x => x.Tag as PinContext)
                .ToList()
                .Select(x => x.Driver)
                .Where(x => x.TorrizoCategoryPromotions.Any(p => p.RequestedId == carCategoryId && p.Active))
                .Where(x => x.EstimatedTimeToPickup != null)
                .Select(x => x.EstimatedTimeToPickup)
                .Min();
        }

        /// <summary>
        /// Reloads nearby drivers and syncs the driver pins. It does nothing while another refresh
        /// runs, while drivers are hidden or when no device position is known. Matched pins move,
        /// unmatched pins become Empty and are reused for new drivers.
        /// </summary>
        public async Task RefreshDriversAsync(Func<long?> getCarCategory, Action<bool> updateHasDrivers)
        {
            if (_refreshingDrivers) 
            {
                return; 
            }

            try
            {
                _refreshingDrivers = true;

                // The early return still reaches the finally block, so the flag is cleared.
                if (!_showDrivers)
                    return;

                var lastKnownLocation = await GeolocationServiceHelper.GetSafeLastKnownLocationAsync();

                if (lastKnownLocation == null)
                {
                    return;
                }

                // The search centre is the booking request's pickup, then the assigned booking's
                // pickup, then the device position.
                var geography = BookingRequest?.PickupLocationViewModel?.Geography ?? AssignedBookingData?.PickupLocation?.Geography ?? new LatLng()
                {
                    Lat = lastKnownLocation.Latitude,
                    Lng = lastKnownLocation.Longitude
                };

                var pinsToUpdate = new List<Pin>(); 

                // Drivers are keyed by DriverId; a duplicate id makes ToDictionary throw and the
                // whole refresh is tracked and dropped.
                var drivers = (await ApiServices.FindNearestTorrizoDriverPositions(geography)).ToDictionary(x => x.DriverId, x => x);
                var driverPins = Map.Pins.Where(x => (x.Tag as PinContext)?.Type == PinType.Driver).ToList();
                // Existing driver pins grouped by driver id, used to tell which returned drivers
                // are new.
                var driverLookup = driverPins.ToLookup(x => ((PinContext)x.Tag).Driver.DriverId);

                foreach (var driverPin in driverPins)
                {
                    var ctx = (PinContext)driverPin.Tag;

                    if (drivers.ContainsKey(ctx.Driver.DriverId))
                    {
                        var driver = drivers[ctx.Driver.DriverId];

                        ctx.Driver.LatLng = driver.LatLng;
                        ctx.Driver.EstimatedTimeToPickup = driver.EstimatedTimeToPickup;

                        pinsToUpdate.Add(driverPin);
                    }
                    else
                    {
                        // Retagged on this thread, before the queued main-thread block runs, so
                        // that block can already reuse it for a new driver.
                        driverPin.Tag = new PinContext { Type = PinType.Empty };
                    }
                }

                // Read here, outside the main-thread block; a null category skips the repaint at
                // the end.
                var carCategoryId = getCarCategory?.Invoke();

                // New means returned by the server with no existing driver pin carrying the same
                // id.
                var newDrivers = drivers.Where(x => !driverLookup.Contains(x.Key)).Select(x => x.Value).ToList();

                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        foreach (var driverPin in pinsToUpdate)
                        {
                            var ctx = (PinContext)driverPin.Tag;
                            driverPin.IsVisible = _showDrivers;

                            driverPin.Position = new Position(ctx.Driver.LatLng.Lat, ctx.Driver.LatLng.Lng);
                        }

                        foreach (var driver in newDrivers)
                        {
                            // Empty pins are reused before any new pin is created, so the number
                            // of pins on the map grows only when there are more drivers than pins.
                            var driverPin = Map.Pins.FirstOrDefault(x => (x.Tag as PinContext)?.Type == PinType.Empty);
                            if (driverPin == null)
                            {
                                driverPin = new Pin
                                {
                                    Label = "DRIVER",
                                    IsVisible = _showDrivers,
                                    Position = new Position(driver.LatLng.Lat, driver.LatLng.Lng),
                                    Icon = BitmapDescriptorFactory.FromView(new CarPinView(InactiveCarImage, DriverImageSize.Width, DriverImageSize.Height, Color.Transparent)),
                                    Tag = new PinContext { Type = PinType.Driver, Driver = driver }
                                };

                                Map.Pins.Add(driverPin);
                            }
                            else
                            {
                                var ctx = (PinContext)driverPin.Tag;
                                ctx.Type = PinType.Driver;
                                ctx.Driver = driver;

                                driverPin.IsVisible = _showDrivers;
                                driverPin.Position = new Position(driver.LatLng.Lat, driver.LatLng.Lng);
                                driverPin.Icon = BitmapDescriptorFactory.FromView(new CarPinView(InactiveCarImage, DriverImageSize.Width, DriverImageSize.Height, Color.Transparent));
                            }
                        }

                        // Only pins still Empty after reuse are hidden.
                        var emptyPins = Map.Pins.Where(x => (x.Tag as PinContext)?.Type == PinType.Empty);

                        foreach (var driverPin in emptyPins)
                        {
                            driverPin.IsVisible = false;
                        }

                        // The category repaint queues another main-thread action that reads the
                        // updated pins.
                        if (carCategoryId != null)
                        {
                            UpdateMapForCategoryChange(carCategoryId.Value, updateHasDrivers);
                        }
                    }
                    catch (Exception exception)
                    {
                        TrackError(exception);
                    }
                });
            }
            catch (Exception exception)
            {
                TrackError(exception);
            }
            finally
            {
                // The flag covers the fetch only; the queued main-thread update can run after it
                // is cleared.
                _refreshingDrivers = false;
            }
        }

        /// <summary>
        /// Starts the timer and then runs one refresh at once, so pins appear without waiting for
        /// the first tick.
        /// </summary>
        public Task StartDriversRefresh(Func<long?> getCarCategory, Action<bool> updateHasDrivers)
        {
            CreateObservables(getCarCategory, updateHasDrivers);
            return RefreshDriversAsync(getCarCategory, updateHasDrivers);
        }

        public void StopDriversRefresh()
        {
            DisposeObservables();
        }

        private void DisposeObservables()
        {
            if (_refreshDriversObservable != null)
            {
                _refreshDriversObservable.Dispose();
                _refreshDriversObservable = null;
            }
        }

        private void CreateObservables(Func<long?> getCarCategory, Action<bool> updateHasDrivers)
        {
            // Drops any earlier subscription so that only one timer drives refreshes.
            DisposeObservables();

            // The interval comes from the "RefreshIntervalInSeconds" setting, 10 seconds by
            // default. Ticks that arrive while a refresh is still running are dropped rather than
            // queued. Each refresh runs on the UI thread, where the map's pins change.
            _refreshDriversObservable = Observable.
                Interval(TimeSpan.FromSeconds(SettingsService.GetValueOrDefault("RefreshIntervalInSeconds", 10)))
                .Where(x => !_refreshingDrivers).Subscribe(x => Device.BeginInvokeOnMainThread(async () => await RefreshDriversAsync(getCarCategory, updateHasDrivers)));
        }

        /// <summary>
        /// Lists recent trips by dropoff: favourites and the last 10 bookings load in parallel, and
        /// each trip's Id is the id of the favourite with the same address text, or 0. A non-zero
        /// Id makes a toggle remove that favourite.
        /// </summary>
        internal async Task RefreshRecentLocationsAsync()
        {
            try
            {
                IsRecentLocationsBusy = true;

                var favoriteAddresses = new List<FavoriteAddressViewModel>();
                var recentBookings = new List<TorrizoBookingViewModel>();

                // Each task assigns its result to the captured list, which is read only after
                // WhenAll completes.
                var favoriteAddressesTask = Task.Run(async () => favoriteAddresses = await PassengerService.GetFavoriteAddresses(false));
                var recentBookingsTask = Task.Run(async () => recentBookings = await ApiServices.GetTorrizoBookingRecentHistory(skipCount: 0, takeCount: 10));

                await Task.WhenAll(favoriteAddressesTask, recentBookingsTask);

                var locations = new List<AddressLink>();

                foreach (var booking in recentBookings)
                {
                    // Details show the dropoff time, then the pickup time, then a single space
                    // when neither is set.
                    locations.Add(new AddressLink
                    {
                        RefreshParentName = nameof(RefreshRecentLocationsAsync),
                        Location = booking.DropoffLocation,
                        Header = booking.DropoffAddress,
                        Details = booking.DropoffDateTime?.ToString("dddd, MMMM d, yyyy, HH:mm", CultureInfo.InvariantCulture) ??
                                  booking.PickupDateTime?.ToString("dddd, MMMM d, yyyy, HH:mm", CultureInfo.InvariantCulture) ??
                                  " ",
                        Address = booking.DropoffAddress,
                        Id = favoriteAddresses.FirstOrDefault(a => a.Address == booking.DropoffAddress)?.Id ?? 0
                    });
                }

                // An empty history becomes a single Empty placeholder; a failure below becomes a
                // single Error placeholder.
                RecentLocations.ReplaceRange(locations.Count == 0 ? new[] { AddressLink.Empty } : locations);
            }
            catch (Exception exception)
            {
                TrackError("Error refreshing recent locations.", exception);
                RecentLocations.ReplaceRange(new[] { AddressLink.Error });
            }
            finally
            {
                IsRecentLocationsBusy = false;
                RaisePropertyChanged(() => IsRecentLocationsBusy);
            }
        }

        /// <summary>
        /// A null forceRemote counts as true; startup passes false, and the refresh command passes
        /// its own parameter.
        /// </summary>
        internal async Task RefreshFavoriteLocationsAsync(bool? forceRemote)
        {
            try
            {
                IsFavoriteLocationsBusy = true;

                // An empty result becomes a single Empty placeholder, which IsLocationListEmpty
                // treats as empty.
                var favoriteAddresses = await PassengerService.GetFavoriteAddresses(forceRemote ?? true);

                FavoriteLocations.ReplaceRange(favoriteAddresses.Count == 0 ?
                    new[] { AddressLink.Empty } :
                    favoriteAddresses.Select(x => new AddressLink
                    {
                        RefreshParentName = nameof(RefreshFavoriteLocationsAsync),
                        Id = x.Id,
                        PlaceId = x.PlaceId,
                        Location = x.LatLng,
                        Header = x.Description,
                        Details = !string.IsNullOrWhiteSpace(x.Address) ? x.Address : " ",
                        Address = x.Address
                    }));
            }
            catch (Exception exception)
            {
                TrackError("Error refreshing favorite locations.", exception);
                FavoriteLocations.ReplaceRange(new[] { AddressLink.Error });
            }
            finally
            {
                IsFavoriteLocationsBusy = false;
                RaisePropertyChanged(() => IsFavoriteLocationsBusy);
            }
        }

        /// <summary>
        /// Loads well-known places around the device's last-known position and marks those saved as
        /// favourites; with no known position the list is left as it was.
        /// </summary>
        internal async Task RefreshPointsOfInterestAsync()
        {
            try
            {
                IsPointsOfInterestBusy = true;

                var location = await GeolocationServiceHelper.GetSafeLastKnownLocationAsync();

                // This early return still runs the finally block, which clears the busy flag.
                if (location == null)
                {
                    return;
                }

                var favoriteAddresses = new List<FavoriteAddressViewModel>();
                var wellKnownLocations = new List<WellKnownLocationViewModel>();

                var favoriteAddressesTask = Task.Run(async () => favoriteAddresses = await PassengerService.GetFavoriteAddresses(false));
                var wellKnownLocationsTask = Task.Run(async () => wellKnownLocations = await ApiServices.GetWellKnownLocations(new LatLng { Lat = location.Latitude, Lng = location.Longitude }));

                await Task.WhenAll(favoriteAddressesTask, wellKnownLocationsTask);

                var locations = new List<AddressLink>();

                foreach (var place in wellKnownLocations)
                {
                    // Matching is by PlaceId here, whereas recent locations match favourites by
                    // address text.
                    locations.Add(new AddressLink
                    {
                        RefreshParentName = nameof(RefreshPointsOfInterestAsync),
                        PlaceId = place.PlaceId,
                        Header = place.Name,
                        Address = place.Address,
                        Details = place.Address,
                        Location = place.Position,
                        Id = favoriteAddresses.FirstOrDefault(a => a.PlaceId == place.PlaceId)?.Id ?? 0
                    });
                }

                // An empty result becomes a single Empty placeholder, just as in the other list
                // refreshes.
                PointsOfInterest.ReplaceRange(locations.Count == 0 ? new[] { AddressLink.Empty } : locations);
            }
            catch (Exception exception)
            {
                TrackError("Error refreshing POI locations.", exception);
                PointsOfInterest.ReplaceRange(new[] { AddressLink.Error });
            }
            finally
            {
                IsPointsOfInterestBusy = false;
                RaisePropertyChanged(() => IsPointsOfInterestBusy);
            }
        }

        /// <summary>
        /// Adds or removes the address as a favourite, then reloads the affected lists. Only the
        /// source list's busy flag is raised, and an unknown RefreshParentName raises none.
        /// </summary>
        private async Task ToggleFavoriteAddressAsync(AddressLink addressLink)
        {
            if (addressLink == null)
            {
                return;
            }

            Action<bool> setBusy = null;
            var refreshTasks = new List<Func<Task>>
            {
                () => RefreshFavoriteLocationsAsync(false)
            };

            // Favourites are always reloaded; a toggle from the favourites tab also reloads recent
            // locations and points of interest, since their Ids mirror the favourites.
            switch (addressLink.RefreshParentName)
            {
                case nameof(RefreshRecentLocationsAsync):
                    setBusy = x => IsRecentLocationsBusy = x;
                    break;
                case nameof(RefreshFavoriteLocationsAsync):
                    setBusy = x => IsFavoriteLocationsBusy = x;
                    refreshTasks.Add(RefreshRecentLocationsAsync);
                    refreshTasks.Add(RefreshPointsOfInterestAsync);
                    break;
                case nameof(RefreshPointsOfInterestAsync):
                    setBusy = x => IsPointsOfInterestBusy = x;
                    break;
            }

            try
            {
                setBusy?.Invoke(true);

                // A non-zero Id is a saved favourite and gets removed; 0 adds a new favourite and
                // stores the id the service returns.
                if (addressLink.Id != 0)
                {
                    await PassengerService.RemoveFavoriteAddress(addressLink.Id);
                    addressLink.Id = 0;
                }
                else
                {
                    addressLink.Id = await PassengerService.AddFavoriteAddress(new FavoriteAddressViewModel
                    {
                        PlaceId = addressLink.PlaceId,
                        Description = addressLink.Header,
                        Address = addressLink.Address,
                        LatLng = addressLink.Location,
                        Type = FavoriteAddressType.Other
                    });
                }

                // The reloads run concurrently and the busy flag is cleared only after all of them
                // finish or one fails.
                await Task.WhenAll(refreshTasks.Select(x => x()).ToArray());
            }
            catch (Exception exception)
            {
                TrackError(exception);
            }
            finally
            {
                setBusy?.Invoke(false);
            }
        }
    }
}
