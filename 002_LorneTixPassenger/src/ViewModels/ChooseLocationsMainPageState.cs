using System;
using System.Threading.Tasks;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Views;
using Prism.Commands;
using Prism.Navigation;
using Rensaria.Services.Abstractions.Models;
using Xamarin.Forms;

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
        private LocationMode _locationMode;
        private TorrizoLocationViewModel _pickup;
        private TorrizoLocationViewModel _dropoff;
        private TorrizoLocationViewModel _mapLocation;
        private IDisposable _mapSubscription;
        private bool _isChoosingOnMap;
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

        /// <summary>
        /// Leaves choose-on-map first; otherwise goes a step back, as the nav bar does.
        /// </summary>
        public override bool OnBackButtonPressed() => GoBack();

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

            ShowViews(true);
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

            ShowViews(false);

            return base.OnExit(parameters);
        }

        /// <summary>
        /// Resolves the tapped row to a location for the entry being edited, through place details
        /// when it has a place id, then moves on once both ends are known.
        /// </summary>
        public async Task LocationTappedAsync(AddressLink addressLink)
        {
            var location = await ResolveLocationAsync(addressLink);

            if (location != null)
            {
                await SetLocationAsync(location);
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

            // Only typing searches, for the text of the entry being edited; the state writes its
            // own texts through SetAddress.
            SearchWhenTyped(
                name => (name == nameof(PickupLocationAddress) && IsPickupSelected) ||
                        (name == nameof(DropoffLocationAddress) && IsDropoffSelected),
                () => IsPickupSelected ? PickupLocationAddress : DropoffLocationAddress);

            _header = AddView(new ChooseLocationsHeaderView(), Model.Page.AddHeader);
            AddView(new ChooseLocationsFooterView(), Model.Page.AddFooter);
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
            var text = DisplayName(location);

            SetSearchText(() =>
            {
                if (forPickup)
                {
                    PickupLocationAddress = text;
                }
                else
                {
                    DropoffLocationAddress = text;
                }
            });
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
            _mapSubscription = WhenMapStops(ReverseGeocodeAsync);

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

        private async Task ReverseGeocodeAsync(TorrizoLocationViewModel location)
        {
            var forPickup = IsPickupSelected;

            try
            {
                await FillAddressAsync(location);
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
