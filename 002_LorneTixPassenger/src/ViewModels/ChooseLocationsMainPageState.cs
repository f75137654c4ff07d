using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.Views;
using Prism.Commands;
using Prism.Navigation;
using Rensaria.Services.Abstractions.Models;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace LorneTix.Passenger.ViewModels
{
    /// <summary>
    /// Map page state where the pickup and drop-off are chosen, by search, from the quick links or
    /// on the map. The "LocationMode" parameter says which ends can be edited and where the
    /// choice leads. One shared instance per page model, created by Initialize.
    /// </summary>
    public sealed class ChooseLocationsMainPageState : MainPageStateBase
    {
        private readonly ChooseLocationsHeaderView _header;
        private readonly View _footer;
        private LocationMode _locationMode;
        private TorrizoLocationViewModel _pickup;
        private TorrizoLocationViewModel _dropoff;
        private TorrizoLocationViewModel _mapLocation;
        private IDisposable _mapSubscription;
        private bool _isChoosingOnMap;
        private bool _isSettingAddress;
        private string _pickupLocationAddress;
        private string _dropoffLocationAddress;
        private bool _isPickupSelected;
        private bool _isDropoffSelected;
        private bool _isLocationAddressTitleVisible;

        public static ChooseLocationsMainPageState Instance { get; private set; }

        public override string NavBarTitle => _locationMode == LocationMode.OnTripDropOff ? "Change Drop-off" : "Choose Locations";

        public override GridLength MapHeight => new GridLength(1, GridUnitType.Star);

        public override bool IsMenuButtonVisible => false;

        public override bool IsRecenterButtonVisible => _isChoosingOnMap;

        public override bool IsChooseVehicleCtrlVisible => false;

        /// <summary>
        /// Typed text starts a search once typing pauses; text the state writes itself does not.
        /// </summary>
        public string PickupLocationAddress
        {
            get => _pickupLocationAddress;
            set => SetProperty(ref _pickupLocationAddress, value);
        }

        public string DropoffLocationAddress
        {
            get => _dropoffLocationAddress;
            set => SetProperty(ref _dropoffLocationAddress, value);
        }

        public bool IsPickupEnabled => _locationMode != LocationMode.OnlyDropOff && _locationMode != LocationMode.OnTripDropOff;

        public bool IsDropoffEnabled => _locationMode != LocationMode.OnlyPickup;

        public bool IsPickupSelected
        {
            get => _isPickupSelected;
            set => SetProperty(ref _isPickupSelected, value);
        }

        public bool IsDropoffSelected
        {
            get => _isDropoffSelected;
            set => SetProperty(ref _isDropoffSelected, value);
        }

        /// <summary>
        /// Shown instead of the choose-on-map button while the marker picks the place.
        /// </summary>
        public bool IsLocationAddressTitleVisible
        {
            get => _isLocationAddressTitleVisible;
            set => SetProperty(ref _isLocationAddressTitleVisible, value);
        }

        public string LocationAddressTitle => IsPickupSelected ? "MOVE THE MAP TO SET YOUR PICKUP" : "MOVE THE MAP TO SET YOUR DROP-OFF";

        public DelegateCommand PickupSearchFocusedCommand { get; }

        public DelegateCommand DropoffSearchFocusedCommand { get; }

        public DelegateCommand ClearPickupSearchCommand { get; }

        public DelegateCommand ClearDropoffSearchCommand { get; }

        public DelegateCommand ChooseOnMapCommand { get; }

        public DelegateCommand ConfirmChooseOnMapCommand { get; }

        public DelegateCommand GoBackCommand { get; }

        /// <summary>
        /// Leaves choose-on-map first; otherwise goes a step back, as the nav bar does.
        /// </summary>
        public override bool OnBackButtonPressed()
        {
            GoBackCommand.Execute();
            return false;
        }

        public override Task OnEnter(INavigationParameters parameters)
        {
            var mode = parameters.GetValue<NavigationMode>("__NavigationStateMode");

            Model.IsObnozaFoodVisible = false;
            Model.IsFoodHistoryVisible = false;
            Model.IsToggleMapTypeButtonVisible = false;
            Model.IsWhereToVisible = false;

            // Coming back from the vehicle choice keeps what was chosen; any other entry starts
            // from the booking as it stands.
            if (mode != NavigationMode.Back)
            {
                _locationMode = parameters.ContainsKey("LocationMode") ? parameters.GetValue<LocationMode>("LocationMode") : LocationMode.DropOff;

                if (_locationMode == LocationMode.OnTripDropOff)
                {
                    _pickup = Model.AssignedBookingData?.PickupLocation;
                    _dropoff = Model.AssignedBookingData?.DropoffLocation;
                }
                else
                {
                    _pickup = Model.BookingRequest.PickupLocationViewModel;
                    _dropoff = Model.BookingRequest.DropoffLocationViewModel;
                }

                SetAddress(true, _pickup);
                SetAddress(false, _dropoff);
            }

            RaisePropertyChanged(nameof(NavBarTitle));
            RaisePropertyChanged(nameof(IsPickupEnabled));
            RaisePropertyChanged(nameof(IsDropoffEnabled));

            Select(_locationMode == LocationMode.Pickup || _locationMode == LocationMode.OnlyPickup);
            ShowLists();

            _header.IsVisible = true;
            _footer.IsVisible = true;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (IsPickupSelected)
                {
                    _header.FocusPickupEntry();
                }
                else
                {
                    _header.FocusDropoffEntry();
                }
            });

            return base.OnEnter(parameters);
        }

        public override Task OnExit(INavigationParameters parameters)
        {
            StopChoosingOnMap();

            Model.ShowQuickLinks = false;
            Model.IsPredictionsVisible = false;
            Model.KeyboardHelper.HideKeyboard();
            Device.BeginInvokeOnMainThread(() => Model.Predictions.Clear());

            _header.IsVisible = false;
            _footer.IsVisible = false;

            return base.OnExit(parameters);
        }

        /// <summary>
        /// Resolves the tapped row to a location for the entry being edited, through place details
        /// when it has a place id, then moves on once both ends are known.
        /// </summary>
        public async Task LocationTappedAsync(AddressLink addressLink)
        {
            if (addressLink == null || addressLink == AddressLink.Empty || addressLink == AddressLink.Error)
            {
                return;
            }

            TorrizoLocationViewModel location = null;

            if (!string.IsNullOrWhiteSpace(addressLink.PlaceId))
            {
                var details = await Model.GoogleMapsService.GetDetails(addressLink.PlaceId);
                var coords = details.Item?.Geometry?.Location;

                if (coords != null)
                {
                    location = new TorrizoLocationViewModel
                    {
                        PlaceId = details.Item.PlaceId,
                        Name = details.Item.Name,
                        Address = details.Item.FormattedAddress,
                        Geography = new LatLng { Lat = coords.Latitude, Lng = coords.Longitude }
                    };
                }
            }
            else if (addressLink.Location != null)
            {
                location = new TorrizoLocationViewModel
                {
                    Name = addressLink.Header,
                    Address = addressLink.Address,
                    Geography = addressLink.Location
                };
            }

            if (location != null)
            {
                await SetLocationAsync(location);
            }
        }

        /// <summary>
        /// Searches places by the typed text, near the last known position when there is one, and
        /// shows them in place of the quick links. Blank text hides the results.
        /// </summary>
        internal async Task SearchPredictionsAsync(string searchText)
        {
            try
            {
                Model.IsPredictionsBusy = true;

                if (string.IsNullOrWhiteSpace(searchText))
                {
                    Model.IsPredictionsVisible = false;
                    Device.BeginInvokeOnMainThread(() => Model.Predictions.Clear());
                    return;
                }

                Model.IsPredictionsVisible = true;

                var location = await GeolocationServiceHelper.GetSafeLastKnownLocationAsync();
                var result = location == null
                    ? await Model.GoogleMapsService.GetPredictions(searchText)
                    : await Model.GoogleMapsService.GetPredictions(searchText, new LatLng { Lat = location.Latitude, Lng = location.Longitude }, MainPageViewModel.MaxRadiusInMeters);

                var predictions = (result?.Predictions ?? Enumerable.Empty<Rensaria.Services.Internals.GmsPlacePrediction>())
                    .Select(x => new AddressLink
                    {
                        PlaceId = x.PlaceId,
                        Header = x.FormattedPrediction?.MainText,
                        Details = x.FormattedPrediction?.SecondaryText,
                        ImageSource = string.IsNullOrWhiteSpace(x.Icon) ? "general_location_li.png" : ImageSource.FromUri(new Uri(x.Icon))
                    })
                    .ToList();

                Device.BeginInvokeOnMainThread(() => Model.Predictions.ReplaceRange(predictions));
            }
            catch (Exception exception)
            {
                Model.TrackError("Error searching for places.", exception);
            }
            finally
            {
                Model.IsPredictionsBusy = false;
            }
        }

        public static void Initialize(MainPageViewModel model)
        {
            Instance = new ChooseLocationsMainPageState(model);
        }

        private ChooseLocationsMainPageState(MainPageViewModel model) : base(model)
        {
            PickupSearchFocusedCommand = new DelegateCommand(() =>
            {
                StopChoosingOnMap();
                Select(true);
                ShowLists();
            });

            DropoffSearchFocusedCommand = new DelegateCommand(() =>
            {
                StopChoosingOnMap();
                Select(false);
                ShowLists();
            });

            ClearPickupSearchCommand = new DelegateCommand(() =>
            {
                _pickup = null;
                SetAddress(true, null);
                ShowLists();
            });

            ClearDropoffSearchCommand = new DelegateCommand(() =>
            {
                _dropoff = null;
                SetAddress(false, null);
                ShowLists();
            });

            ChooseOnMapCommand = new DelegateCommand(StartChoosingOnMap);

            ConfirmChooseOnMapCommand = new DelegateCommand(async () => await SafeExecuteAsync(async () =>
            {
                if (_mapLocation != null)
                {
                    await SetLocationAsync(_mapLocation);
                }
            }));

            GoBackCommand = new DelegateCommand(async () =>
            {
                if (_isChoosingOnMap)
                {
                    StopChoosingOnMap();
                    ShowLists();
                    return;
                }

                if (_locationMode == LocationMode.OnTripDropOff)
                {
                    await Model.GoBackToState(OnTripMainPageState.Instance);
                }
                else if (_locationMode == LocationMode.OnlyPickup || _locationMode == LocationMode.OnlyDropOff)
                {
                    await Model.GoBackToState(ChooseVehicleMainPageState.Instance);
                }
                else
                {
                    await Model.GoBackToState(InitialMainPageState.Instance);
                }
            });

            // Only typing searches: the state's own writes set _isSettingAddress around them. The
            // search runs for the text of the entry being edited, 700 ms after typing stops.
            Observable.FromEventPattern<PropertyChangedEventArgs>(this, nameof(PropertyChanged))
                .Where(e => !_isSettingAddress &&
                            ((e.EventArgs.PropertyName == nameof(PickupLocationAddress) && IsPickupSelected) ||
                             (e.EventArgs.PropertyName == nameof(DropoffLocationAddress) && IsDropoffSelected)))
                .Throttle(TimeSpan.FromMilliseconds(700), Scheduler.Default)
                .Subscribe(async e => await SearchPredictionsAsync(IsPickupSelected ? PickupLocationAddress : DropoffLocationAddress));

            _header = new ChooseLocationsHeaderView
            {
                BindingContext = this,
                IsVisible = false
            };

            _footer = new ChooseLocationsFooterView
            {
                BindingContext = this,
                IsVisible = false
            };

            Model.Page.AddHeader(_header);
            Model.Page.AddFooter(_footer);
        }

        /// <summary>
        /// Stores the place for the entry being edited. While an end is still missing the other
        /// entry is selected; with both known the choice is applied as the mode says.
        /// </summary>
        private async Task SetLocationAsync(TorrizoLocationViewModel location)
        {
            var forPickup = IsPickupSelected;

            if (forPickup)
            {
                _pickup = location;
            }
            else
            {
                _dropoff = location;
            }

            SetAddress(forPickup, location);
            StopChoosingOnMap();

            switch (_locationMode)
            {
                case LocationMode.OnTripDropOff:
                    // The route to the old drop-off is dropped so the trip state fetches the new one.
                    if (await Model.UpdateDroffLocationImpl(_dropoff))
                    {
                        Model.AssignedBookingData.DirectionsToDropoff = null;
                        await Model.GoBackToState(OnTripMainPageState.Instance);
                    }

                    return;
                case LocationMode.OnlyPickup:
                    Model.BookingRequest.PickupLocationViewModel = _pickup;
                    await Model.GoBackToState(ChooseVehicleMainPageState.Instance);
                    return;
                case LocationMode.OnlyDropOff:
                    Model.BookingRequest.DropoffLocationViewModel = _dropoff;
                    await Model.GoBackToState(ChooseVehicleMainPageState.Instance);
                    return;
            }

            if (_dropoff == null)
            {
                Select(false);
                ShowLists();
                Device.BeginInvokeOnMainThread(() => _header.FocusDropoffEntry());
                return;
            }

            // An empty pickup stands for the current location, which the vehicle choice fills in.
            Model.BookingRequest.PickupLocationViewModel = _pickup;
            Model.BookingRequest.DropoffLocationViewModel = _dropoff;

            await Model.GoToState(ChooseVehicleMainPageState.Instance);
        }

        private void SetAddress(bool forPickup, TorrizoLocationViewModel location)
        {
            var text = location == null ? null : (!string.IsNullOrWhiteSpace(location.Name) ? location.Name : location.Address);

            try
            {
                _isSettingAddress = true;

                if (forPickup)
                {
                    PickupLocationAddress = text;
                }
                else
                {
                    DropoffLocationAddress = text;
                }
            }
            finally
            {
                _isSettingAddress = false;
            }
        }

        private void Select(bool pickup)
        {
            // An end that cannot be edited is never selected.
            pickup = pickup ? IsPickupEnabled : !IsDropoffEnabled;

            IsPickupSelected = pickup;
            IsDropoffSelected = !pickup;
            RaisePropertyChanged(nameof(LocationAddressTitle));
        }

        /// <summary>
        /// Shows the quick links, with no search results over them.
        /// </summary>
        private void ShowLists()
        {
            Model.IsPredictionsVisible = false;
            Model.ShowQuickLinks = true;
            Model.IsMarkerVisible = false;
            Device.BeginInvokeOnMainThread(() => Model.Predictions.Clear());
        }

        /// <summary>
        /// Hides the lists and shows the marker; each time the map stops moving, the place under
        /// the marker is looked up and written in the entry being edited.
        /// </summary>
        private void StartChoosingOnMap()
        {
            var current = IsPickupSelected ? _pickup : _dropoff;

            _isChoosingOnMap = true;
            _mapLocation = null;
            Model.KeyboardHelper.HideKeyboard();
            Model.ShowQuickLinks = false;
            Model.IsPredictionsVisible = false;
            Model.MarkerImage = IsPickupSelected ? "pickup.png" : "dropoff.png";
            Model.IsMarkerVisible = true;
            IsLocationAddressTitleVisible = true;
            RaisePropertyChanged(nameof(IsRecenterButtonVisible));

            _mapSubscription?.Dispose();
            _mapSubscription = Observable
                .FromEventPattern<CameraIdledEventArgs>(Model.Map, "CameraIdled")
                .Subscribe(async x => await ReverseGeocodeAsync(x.EventArgs.Position.Target));

            Model.RecenterTo = current?.Geography;
            Model.RecenterCommand.Execute(Model.RecenterTo);
        }

        private void StopChoosingOnMap()
        {
            _mapSubscription?.Dispose();
            _mapSubscription = null;

            if (!_isChoosingOnMap)
            {
                return;
            }

            _isChoosingOnMap = false;
            Model.IsMarkerVisible = false;
            IsLocationAddressTitleVisible = false;
            RaisePropertyChanged(nameof(IsRecenterButtonVisible));
        }

        private async Task ReverseGeocodeAsync(Position target)
        {
            var forPickup = IsPickupSelected;
            var location = new TorrizoLocationViewModel
            {
                Geography = new LatLng { Lat = target.Latitude, Lng = target.Longitude }
            };

            try
            {
                var response = await Model.GoogleMapsService.ReverseGeocodeAsync(location.Geography);
                var result = response?.Results?.FirstOrDefault();

                if (result != null)
                {
                    location.PlaceId = result.PlaceId;
                    location.Name = Model.GetDisplayAddress(result);
                    location.Address = result.FormattedAddress;
                }
            }
            catch (Exception exception)
            {
                Model.TrackError(exception);
            }

            // A lookup that ends after choose-on-map was left is dropped.
            if (!_isChoosingOnMap || forPickup != IsPickupSelected)
            {
                return;
            }

            _mapLocation = location;
            SetAddress(forPickup, location);
        }
    }
}
