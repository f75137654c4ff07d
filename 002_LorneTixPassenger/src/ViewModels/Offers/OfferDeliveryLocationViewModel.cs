using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using Acr.UserDialogs;
using Rensaria.Services;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Internals;
using Microsoft.AppCenter.Crashes;
using MvvmHelpers;
using Plugin.Geolocator;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Coords = Rensaria.Services.Google.Maps.LatLng;
using Location = Xamarin.Essentials.Location;

namespace LorneTix.Passenger.ViewModels.Offers
{
    public class OfferDeliveryLocationViewModel : ViewModelBase
    {
        #region CONSTS

        /// <summary>
        /// Radius for autocomplete suggestions around the user's last known position, in metres.
        /// </summary>
        private const int MaxRadiusInMeters = 30000;

        #endregion CONSTS

        #region FIELDS

        /// <summary>
        /// Navigation Service, for the navigation between pages/views
        /// </summary>
        private readonly INavigationService _navigationService;

        /// <summary>
        /// We need this service to read saved preferences(settings)
        /// </summary>
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Dispose if we need to stop throttled search
        /// </summary>
        private IDisposable _throttledTyping;

        /// <summary>
        /// Google maps api service
        /// </summary>
        private readonly IGoogleMapsService _googleMapsService;

        /// <summary>
        /// Passenger Service helps us to work with backend api
        /// </summary>
        private readonly PassengerService _passengerService;

        /// <summary>
        /// Api service helps us to call api manually
        /// </summary>
        private readonly ApiServices _apiServices;

        /// <summary>
        /// Keeps the current search text
        /// </summary>
        private string _deliveryLocationAddress;

        private bool _isPredictionsVisible;
        private bool _isRecentLocationsBusy;
        private bool _isFavoriteLocationsBusy;
        private bool _isPointsOfInterestBusy;
        private bool _isPredictionsBusy;
        private OfferModel offerModel;

        public static readonly Color SilverColor = Color.FromHex("FF9E9E9E");
        public static readonly Color BlueColor = Color.FromHex("FF00248E");
        #endregion FIELDS

        #region PROPERTIES


        /// <summary>
        /// Search text property, which binds to the
        /// view search text box and changes
        /// </summary>
        public string DeliveryLocationAddress
        {
            get => _deliveryLocationAddress;
            set { SetProperty(ref _deliveryLocationAddress, value); }
        }

      
      
        public bool IsPredictionsVisible
        {
            get => _isPredictionsVisible;
            set { SetProperty(ref _isPredictionsVisible, value); }
        }

        public bool IsPredictionsBusy
        {
            get => _isPredictionsBusy;
            set { SetProperty(ref _isPredictionsBusy, value); }
        }

        public bool IsRecentLocationsBusy
        {
            get => _isRecentLocationsBusy;
            set { SetProperty(ref _isRecentLocationsBusy, value); }
        }

        public bool IsFavoriteLocationsBusy
        {
            get => _isFavoriteLocationsBusy;
            set { SetProperty(ref _isFavoriteLocationsBusy, value); }
        }

        public bool IsPointsOfInterestBusy
        {
            get => _isPointsOfInterestBusy;
            set { SetProperty(ref _isPointsOfInterestBusy, value); }
        }
        /// <summary>
        /// Current offer that we are working on (bind it to the label)
        /// </summary>
        public OfferModel OfferModel
        {
            get => offerModel;
            set { SetProperty(ref offerModel, value); }
        }
        #endregion PROPERTIES

        #region COMMANDS

        /// <summary>
        /// Search bar focused command
        /// </summary>
        public DelegateCommand DeliverySearchFocusedCommand { get; }

        /// <summary>
        /// Clear search bar and predictions lists, since we no longer need it
        /// as search bar is focused
        /// </summary>
        public DelegateCommand ClearDeliverySearchCommand { get; }

        public ObservableRangeCollection<AddressLink> Predictions { get; }

        /// <summary>
        /// All recent locations, which are also bind to the recent locations listview
        /// </summary>
        public ObservableRangeCollection<AddressLink> RecentLocations { get; }

        /// <summary>
        /// All favorite locations, which are also bind to the favorite locations listview
        /// </summary>
        public ObservableRangeCollection<AddressLink> FavoriteLocations { get; }

        /// <summary>
        /// All points of interest, which are also bind to the points of interest listview
        /// </summary>
        public ObservableRangeCollection<AddressLink> PointsOfInterest { get; }

        /// <summary>
        /// We bind it to the ListView, to create an order details
        /// </summary>
        public ObservableRangeCollection<OrderDetail> OrderDetails { get; }

        /// <summary>
        /// Location (Address) Link is tapped (Clicked!!!)
        /// </summary>
        public DelegateCommand<AddressLink> LocationTappedCommand { get; }

        /// <summary>
        /// Command for refreshing the recent locations
        /// </summary>
        public DelegateCommand RefreshRecentLocationsCommand { get; }

        [SuppressMessage("ReSharper", "AccessToModifiedClosure")]
        /// <summary>
        /// Command for refreshing the favorite locations
        /// </summary>
        public DelegateCommand<bool?> RefreshFavoriteLocationsCommand { get; }

        /// <summary>
        /// Command for refreshing the points of interest
        /// </summary>
        public DelegateCommand RefreshPointsOfInterestCommand { get; }

        /// <summary>
        /// Add or remove address that is tapped
        /// </summary>
        public DelegateCommand<AddressLink> ToggleFavoriteAddressCommand { get; }

        /// <summary>
        /// Go through current location widget
        /// </summary>
        public DelegateCommand ProceedWithCurrentLocationCommand { get; }

        #endregion COMMANDS

        #region CONSTRUCTORS

        /// <summary>
        /// Offer delivery location viewmodel constructor
        /// </summary>
        /// <param name="navigationService">Page / View navigation service implementation</param>
        /// <param name="pageDialogService">Page / View dialog service implementation</param>
        /// <param name="settingsService">Settings service implementation</param>
        /// <param name="passengerService">Implementation of passenger service that helps do requests to the backend api</param>
        /// <param name="apiServices">Api service implementation</param>
        /// <param name="googleMapsService">Implementation of google maps service that helps request does to google maps api</param>
        public OfferDeliveryLocationViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
            ISettingsService settingsService, PassengerService passengerService, ApiServices apiServices,
            IGoogleMapsService googleMapsService) :
            base(navigationService, pageDialogService, settingsService)
        {
            _navigationService = navigationService;
            _settingsService = settingsService;
            _googleMapsService = googleMapsService;
            _passengerService = passengerService;
            _apiServices = apiServices;


            OrderDetails = new ObservableRangeCollection<OrderDetail>();
            Predictions = new ObservableRangeCollection<AddressLink>();

            // Focusing the search bar empties the predictions but does not change
            // IsPredictionsVisible.
            DeliverySearchFocusedCommand = new DelegateCommand(() => Predictions.Clear());
            ClearDeliverySearchCommand = new DelegateCommand(() =>
            {
                DeliveryLocationAddress = null;
                IsPredictionsVisible = false;
                Predictions.Clear();
            });

            // Fires SearchTextChangedAsync only after the search text has stopped changing for 700
            // ms, so each burst of typing makes one autocomplete request, for the last text. The
            // timer runs on Scheduler.Default, and the handler is posted to the UI thread.
            // Disposing _throttledTyping stops the searches.
            _throttledTyping =
                Observable.FromEventPattern<PropertyChangedEventArgs>(this, nameof(PropertyChanged))
                    .Where(e => e.EventArgs.PropertyName == nameof(DeliveryLocationAddress))
                    .Throttle(TimeSpan.FromMilliseconds(700), Scheduler.Default)
                    .Subscribe(x => Device.BeginInvokeOnMainThread(async () =>
                    {
                        var searchText = DeliveryLocationAddress;

                        // A blank or whitespace text is ignored here, so clearing the box leaves
                        // the old predictions in place. ClearDeliverySearchCommand is what empties
                        // and hides them.
                        if (string.IsNullOrWhiteSpace(searchText))
                            return;

                        await SearchTextChangedAsync(searchText);
                    }));

            RecentLocations = new ObservableRangeCollection<AddressLink>();
            FavoriteLocations = new ObservableRangeCollection<AddressLink>();
            PointsOfInterest = new ObservableRangeCollection<AddressLink>();
            Predictions = new ObservableRangeCollection<AddressLink>();

            RefreshRecentLocationsCommand = new DelegateCommand(async () => await RefreshRecentLocationsAsync());
            RefreshFavoriteLocationsCommand = new DelegateCommand<bool?>(async x =>
                await RefreshFavoriteLocationsAsync(x));
            RefreshPointsOfInterestCommand = new DelegateCommand(async () => await RefreshPointsOfInterestAsync());
            ProceedWithCurrentLocationCommand = new DelegateCommand(async () =>
                await SafeExecuteAsync(async () => await ProceedWithCurrentLocation()));
            LocationTappedCommand = new DelegateCommand<AddressLink>(
                async x => await SafeExecuteAsync(async () => await LocationTappedAsync(x)));
            ToggleFavoriteAddressCommand = new DelegateCommand<AddressLink>(async x =>
            {
                // Re-checks the busy flags at execution time, so a favourite cannot be toggled
                // while any list is refreshing. The command reads its own property inside the
                // lambda, which works because the constructor has assigned it before any
                // execution.
                if (ToggleFavoriteAddressCommand.CanExecute(x))
                    await ToggleFavoriteAddressAsync(x);
            }, x => !IsBusy && !IsRecentLocationsBusy && !IsFavoriteLocationsBusy && !IsPointsOfInterestBusy)
                .ObservesProperty(() => IsBusy)
                .ObservesProperty(() => IsRecentLocationsBusy)
                .ObservesProperty(() => IsFavoriteLocationsBusy)
                .ObservesProperty(() => IsPointsOfInterestBusy);
        }
        #endregion CONSTRUCTORS
        #region METHODS

        private async Task ProceedWithCurrentLocation()
        {
            var currentCoordinates = await CrossGeolocator.Current.GetPositionAsync();
            var currentAddresses = await CrossGeolocator.Current.GetAddressesForPositionAsync(currentCoordinates);
            // Only the first reverse-geocoded address is used. With none, every part is null and
            // Address becomes " , , ". The coordinates still come from the position fix.
            var currentAddress = currentAddresses.ToList().FirstOrDefault();
            var currentLocationVm = new TorrizoLocationViewModel()
            {
                Address = currentAddress?.Thoroughfare + " " + currentAddress?.FeatureName + ", " + currentAddress?.Locality + ", " + currentAddress?.CountryName,
                Geography = new LatLng()
                {
                    Lat = currentCoordinates.Latitude,
                    Lng = currentCoordinates.Longitude,
                }
            };
            await NavigationService.NavigateToViewModelAsync<OffersPageViewModel>(new NavigationParameters()
            {
                    {"Location",currentLocationVm},
                    {"useMode","offers" }
            });

        }
        /// <summary>
        /// Toggle favorite address. It is set or not (Used in three places in this page)
        /// </summary>
        /// <param name="addressLink">Address being toggled</param>
        private async Task ToggleFavoriteAddressAsync(AddressLink addressLink)
        {
            if (addressLink == null)
                return;

            Action<bool> isBusy = null;

            var refreshTasks = new List<Func<Task>> { () => RefreshFavoriteLocationsAsync(false) };

            // RefreshParentName records which list built the link, and so which busy flag to
            // raise. Links from any other source, such as predictions, have no match, and no flag
            // is raised.
            switch (addressLink.RefreshParentName)
            {
                case nameof(RefreshRecentLocationsAsync):
                    isBusy = x => IsRecentLocationsBusy = x;
                    break;

                // A change made from the favourites list also alters the Ids shown in the recent
                // and nearby lists, which are matched against favourites. Those lists are reloaded
                // too. A change made from those lists updates its own link's Id in place, so only
                // the favourites list is reloaded.
                case nameof(RefreshFavoriteLocationsAsync):
                    isBusy = x => IsFavoriteLocationsBusy = x;
                    refreshTasks.Add(RefreshRecentLocationsAsync);
                    refreshTasks.Add(RefreshPointsOfInterestAsync);
                    break;

                case nameof(RefreshPointsOfInterestAsync):
                    isBusy = x => IsPointsOfInterestBusy = x;
                    break;
            }

            try
            {
                isBusy?.Invoke(true);

                // An Id of 0 means "not a favourite". Any other value is the server id of the
                // favourite. Setting it back to 0 after removal keeps the link consistent for the
                // next toggle.
                if (addressLink.Id != default(long))
                {
                    await _passengerService.RemoveFavoriteAddress(addressLink.Id);
                    addressLink.Id = default(long);
                }
                else
                {
                    // Nearby place links carry only a name and vicinity, with no coordinates or
                    // formatted address. Those are fetched from place details before saving.
                    if (addressLink.RefreshParentName == nameof(RefreshPointsOfInterestAsync))
                    {
                        var place = (await _googleMapsService.GetDetails(addressLink.PlaceId)).Item;
                        addressLink.Location = new LatLng()
                        {
                            Lat = place.Geometry.Location.Latitude,
                            Lng = place.Geometry.Location.Longitude
                        };
                        addressLink.Address = place.FormattedAddress;
                    }

                    addressLink.Id = await _passengerService.AddFavoriteAddress(new FavoriteAddressViewModel()
                    {
                        PlaceId = addressLink.PlaceId,
                        Address = addressLink.Address,
                        Description = addressLink.Header,
                        LatLng = addressLink.Location,
                        Type = FavoriteAddressType.Other
                    });
                }

                // The refreshes run at the same time. A failure in the add, remove or details call
                // skips them, and the list's busy flag is still cleared in finally.
                await Task.WhenAll(refreshTasks.Select(x => x()).ToArray());
            }
            catch (Exception e)
            {
                TrackError(e);
            }
            finally
            {
                isBusy?.Invoke(false);
            }
        }

        /// <summary>
        /// Navigate to offers page with user's selected place
        /// </summary>
        /// <param name="addressLink">Selected place</param>
        private async Task LocationTappedAsync(AddressLink addressLink)
        {
            if (addressLink == null)
                return;

            TorrizoLocationViewModel locationViewModel = null;

            // A place id takes priority, and its coordinates and address come fresh from place
            // details. Stored coordinates are used only when there is no place id.
            if (!string.IsNullOrWhiteSpace(addressLink.PlaceId))
            {
                var googleResult = await _googleMapsService.GetDetails(addressLink.PlaceId);
                if (googleResult.Item?.Geometry?.Location is Coords location)
                    locationViewModel = new TorrizoLocationViewModel()
                    {
                        PlaceId = googleResult.Item.PlaceId,
                        Name = googleResult.Item.Name,
                        Address = googleResult.Item.FormattedAddress,
                        Geography = new LatLng()
                        {
                            Lat = location.Latitude,
                            Lng = location.Longitude
                        }
                    };
            }
            else if (addressLink.Location != null)
            {
                locationViewModel = new TorrizoLocationViewModel()
                {
                    PlaceId = addressLink.PlaceId,
                    Name = addressLink.Header,
                    Address = addressLink.Address,
                    Geography = addressLink.Location
                };
            }

            // When the link has neither a place id nor a location, or the details have no
            // geometry, the offers page receives a null "Location".
            await NavigationService.NavigateToViewModelAsync<OffersPageViewModel>(new NavigationParameters()
                {
                        { "Location", locationViewModel},
                        { "useMode", "offers"},
                });
        }

        /// <summary>
        /// Search autocomplete according to the text passed
        /// </summary>
        /// <param name="searchText">Text to find all places</param>
        private async Task SearchTextChangedAsync(string searchText)
        {
            try
            {
                IsPredictionsBusy = true;

                if (string.IsNullOrWhiteSpace(searchText))
                {
                    Predictions.Clear();
                    IsPredictionsVisible = false;
                    return;
                }

                // Shown before the request so the busy indicator appears with the predictions
                // area.
                IsPredictionsVisible = true;

                // The continuation stays on the calling (UI) context, where the collection is
                // updated.
                var predictions = await GetPredictions(searchText);

                Predictions.ReplaceRange(predictions
                    .Select(x => new AddressLink()
                    {
                        PlaceId = x.PlaceId,
                        Header = x.FormattedPrediction?.MainText,
                        Details = x.FormattedPrediction?.SecondaryText,
                        ImageSource = String.IsNullOrWhiteSpace(x.Icon) ? "general_location_li.png" : ImageSource.FromUri(new Uri(x.Icon))
                    }));
            }
            catch (Exception e)
            {
                TrackError("SearchTextChangedAsync=>Error", e);
            }
            finally
            {
                IsPredictionsBusy = false;
            }
        }
        /// <summary>
        /// Show the toast that contains error message and track the error as well
        /// </summary>
        /// <param name="errorMessage">Message for showing to user</param>
        /// <param name="exception">Exception for tracking on visual studio appcenter</param>
        public void TrackError(string errorMessage, Exception exception)
        {
            UserDialogs.Instance.Toast(errorMessage);

            // Wraps the exception so the tracked error carries the same message the user saw.
            Crashes.TrackError(new Exception(errorMessage,
                exception));
        }


        /// <summary>
        /// Get google autocomplete predictions
        /// </summary>
        /// <param name="searchText">Search text to perform autocomplete</param>
        private async Task<IEnumerable<GmsPlacePrediction>> GetPredictions(string searchText)
        {
            // Get the location of the user
            var currentLocation = await GeolocationServiceHelper.GetSafeLastKnownLocationAsync();
            GmsPlaceResult googleResult;
            // With a known position, suggestions are limited to MaxRadiusInMeters (30000 m, i.e.
            // 30 km) around it. Without one, no radius is passed.
            if (currentLocation == null)
                // Get the google predictions with unlimited radius
                googleResult = await _googleMapsService.GetPredictions(searchText);
            else
            {
                var idealLocation = new LatLng()
                {
                    Lat = currentLocation.Latitude,
                    Lng = currentLocation.Longitude
                };

                // Get the google predictions with limited radius
                googleResult = await _googleMapsService.GetPredictions(searchText, idealLocation, MaxRadiusInMeters);
            }

            return googleResult.Predictions.ToList();
        }

        /// <summary>
        /// Refreshes the recent locations (This function is called after page is navigated)
        /// </summary>
        internal async Task RefreshRecentLocationsAsync()
        {
            try
            {
                IsRecentLocationsBusy = true;

                var favoriteAddresses = new List<FavoriteAddressViewModel>();
                var recentBookings = new List<TorrizoBookingViewModel>();

                // Both lists start empty and are overwritten inside the tasks. Task.WhenAll
                // rethrows if either call fails, so a partial result never reaches the list.
                await Task.WhenAll(new Task[]
                {
                    Task.Run(async () => favoriteAddresses = await _passengerService.GetFavoriteAddresses(false)),
                    Task.Run(async () => recentBookings = await _apiServices.GetTorrizoBookingRecentHistory())
                });

                var addresses = new List<AddressLink>();

                foreach (var booking in recentBookings)
                {
                    addresses.Add(new AddressLink()
                    {
                        RefreshParentName = nameof(RefreshRecentLocationsAsync),
                        Details = booking.DropoffDateTime?.ToString("dddd, MMMM d, yyyy, HH:mm") ??
                                  booking.PickupDateTime?.ToString("dddd, MMMM d, yyyy, HH:mm") ?? " ",
                        Location = booking.DropoffLocation,
                        Header = booking.DropoffAddress,
                        Address = booking.DropoffAddress,
                        Id = favoriteAddresses
                            .FirstOrDefault(a => a.Address == booking.DropoffAddress)?.Id ?? default(long)
                    });
                }

                RecentLocations.ReplaceRange(addresses);
            }
            catch (Exception e)
            {
                TrackError("Error refreshing recent locations.", e);

                // On failure the list shows a single AddressLink.Empty entry instead of being
                // cleared.
                RecentLocations.ReplaceRange(new[] { AddressLink.Empty });
            }
            finally
            {
                IsRecentLocationsBusy = false;
            }
        }

        /// <summary>
        /// Refresh favorite locations
        /// </summary>
        /// <param name="forceRemote">set true to fetch favorite locations from server</param>
        internal async Task RefreshFavoriteLocationsAsync(bool? forceRemote)
        {
            try
            {
                IsFavoriteLocationsBusy = true;

                var favoriteLocations =
                    await _passengerService.GetFavoriteAddresses(forceRemote ?? true);

                FavoriteLocations.ReplaceRange(favoriteLocations
                    .Select(x => new AddressLink()
                    {
                        RefreshParentName = nameof(RefreshFavoriteLocationsAsync),
                        Id = x.Id,
                        PlaceId = x.PlaceId,
                        Location = x.LatLng,
                        Header = x.Description,
                        Details = !string.IsNullOrWhiteSpace(x.Address) ? x.Address : " ",
                        Address = x.Address,
                    }));
            }
            catch (Exception e)
            {
                TrackError("Error refreshing favorite locations.", e);

                FavoriteLocations.ReplaceRange(new[] { AddressLink.Empty });
            }
            finally
            {
                IsFavoriteLocationsBusy = false;
            }
        }

        /// <summary>
        /// Refreshes the points of interests (This function is called after page is navigated)
        /// </summary>
        internal async Task RefreshPointsOfInterestAsync()
        {
            try
            {
                IsPointsOfInterestBusy = true;

                var location = await GeolocationServiceHelper.GetSafeLastKnownLocationAsync();

                // Without a last known position, the nearby list is left as it was. The busy flag
                // is still cleared in finally.
                if (location == null)
                    return;

                var favoriteAddresses = new List<FavoriteAddressViewModel>();
                var placePredictions = new List<GmsPlacePrediction>();

                await Task.WhenAll(new[]
                {
                    Task.Run(async () => favoriteAddresses = await _passengerService.GetFavoriteAddresses(false)),
                    Task.Run(async () =>
                    {
                        // Looks up places within 2000 m of the last known position. These come
                        // back in Results, not Predictions.
                        var result = await _googleMapsService.GetPredictions(new LatLng()
                        {
                            Lat = location.Latitude,
                            Lng = location.Longitude,
                        }, 2000);
                        placePredictions = result.Results.ToList();
                    }),
                });

                var addresses = new List<AddressLink>();

                foreach (var place in placePredictions)
                {
                    addresses.Add(new AddressLink()
                    {
                        RefreshParentName = nameof(RefreshPointsOfInterestAsync),
                        PlaceId = place.PlaceId,
                        Header = place.Name,
                        Details = place.Vicinity,
                        Id = favoriteAddresses.FirstOrDefault(a => a.PlaceId == place.PlaceId)?.Id ??
                             default(long)
                    });
                }

                PointsOfInterest.ReplaceRange(addresses);
            }
            catch (Exception e)
            {
                TrackError("Error refreshing POI locations.", e);

                PointsOfInterest.ReplaceRange(new[] { AddressLink.Empty });
            }
            finally
            {
                IsPointsOfInterestBusy = false;
            }
        }

        /// <summary>
        /// Initializes the passenger service and refreshes all location lists in the background
        /// each time this view model is navigated to
        /// </summary>
        /// <param name="parameters"></param>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Posts the loading to the UI thread, where the bound lists change, so the navigation
            // call returns at once. Errors are only tracked. Each refresh catches its own errors,
            // so this catch sees failures from the state instance, Initialize and the token
            // refresh.
            Device.BeginInvokeOnMainThread(async () =>
              {
                  try
                  {
                      // Reads the shared instance only for the access itself. The value is
                      // discarded.
                      _ = ChooseLocationsMainPageState.Instance;

                      // Initialize is awaited before any list is loaded, since every refresh calls
                      // the passenger service.
                      await _passengerService.Initialize();

                      // Favourites load first, from the local copy, before the other lists, which
                      // fetch favourites again to mark their own entries.
                      await RefreshFavoriteLocationsAsync(false);

                      await Task.WhenAll(new[]
                      {
                        _passengerService.RefreshFirebaseTokenAsync(), RefreshRecentLocationsAsync(), RefreshPointsOfInterestAsync()
                      });


                  }
                  catch (Exception e)
                  {
                      TrackError(e);
                  }
              });


        }


        #endregion METHODS
    }
}
