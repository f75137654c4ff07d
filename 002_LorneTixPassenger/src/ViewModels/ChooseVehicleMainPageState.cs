/*
 * Runs the vehicle-choice step of the main page's booking flow. On entry it starts the driver
 * refresh, filtered by the selected category, and runs LoadAsync. LoadAsync fetches the offered
 * services, the configuration, the payment methods and the directions in parallel, builds the
 * carousel from the categories that have a picture, keeps a still-valid payment method and the
 * earlier category, and draws the route. Moving the carousel sets CarCategory, which writes the
 * category id into Model.BookingRequest and updates the map. Commands lead to the date choice, the
 * pickup confirmation or the wallet, or back to an earlier state. OnExit stops the refresh and
 * clears the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.Views;
using LorneTix.Passenger.Views.Popups;
using Prism.Commands;
using Prism.Navigation;
using LorneTix.Passenger.Controls;
using Rensaria.Services.Abstractions.Models;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Distance = Xamarin.Forms.GoogleMaps.Distance;
using PaymentMethodViewModel = LorneTix.Passenger.Models.PaymentMethodViewModel;

namespace LorneTix.Passenger.ViewModels
{
    /// <summary>
    /// Map page state where the vehicle category and the payment method are chosen for the
    /// route, with the categories the service offers for it, their prices and the drivers near
    /// the pickup. One shared instance per page model, created by Initialize.
    /// </summary>
    public sealed class ChooseVehicleMainPageState : MainPageStateBase
    {
        /// <summary>
        /// A boat is offered only when the services report a boat service and
        /// Model.CarCarouselAssets holds an asset with this name.
        /// </summary>
        private const string BoatImage = "carclass_boat.png";

        /// <summary>
        /// The categories from the last load, in carousel order. TestImgSrc is built from the same
        /// list, so their indexes line up. It starts empty, so OnCarCategoryChanged sets no
        /// category before the first load.
        /// </summary>
        private List<CarCategoryItem> _categories = new List<CarCategoryItem>();
        /// <summary>
        /// LoadAsync writes this field directly and raises the change itself. That way
        /// OnCarCategoryChanged runs once, at the point LoadAsync chooses.
        /// </summary>
        private int _carCategoryIndex;
        private CarCategoryItem _carCategory;
        private SKBitmapImageSource[] _testImgSrc;
        /// <summary>
        /// True while LoadAsync runs. BookRideCommand, BookLaterCommand and
        /// ChangePaymentMethodCommand cannot execute while it is set.
        /// </summary>
        private bool _isCarouselBusy;
        private bool _showPrice;
        /// <summary>
        /// The text comes from the app configuration. A blank or missing text keeps ShowExplanation
        /// false.
        /// </summary>
        private string _priceExplanation;

        public static ChooseVehicleMainPageState Instance { get; private set; }

        public override string NavBarTitle => "Choose Vehicle";

        public override bool IsNavCancelVisible => true;

        public override GridLength MapHeight => new GridLength(1, GridUnitType.Star);

        public override bool IsMenuButtonVisible => false;

        public override bool IsRecenterButtonVisible => false;

        public override bool IsChooseVehicleCtrlVisible => true;

        /// <summary>
        /// True when the route was picked from the idle map's quick links, so going back returns
        /// there instead of to the location choice.
        /// </summary>
        internal bool NavigationFromInitialState { get; private set; }

        /// <summary>
        /// The carousel position; moving it selects that category for the booking.
        /// </summary>
        public int CarCategoryIndex
        {
            get => _carCategoryIndex;
            // SetProperty calls OnCarCategoryChanged only when the index actually changes.
            set => SetProperty(ref _carCategoryIndex, value, OnCarCategoryChanged);
        }

        public CarCategoryItem CarCategory
        {
            get => _carCategory;
            // These three properties depend on the category, so they are raised with it. The
            // commands observing CanExecuteCommandsWithBoat re-evaluate through that raise.
            private set => SetProperty(ref _carCategory, value, () =>
            {
                RaisePropertyChanged(nameof(CanExecuteCommandsWithBoat));
                RaisePropertyChanged(nameof(ShowServiceInfo));
                RaisePropertyChanged(nameof(ShowExplanation));
            });
        }

        /// <summary>
        /// One image per category, in the order of the categories.
        /// </summary>
        public SKBitmapImageSource[] TestImgSrc
        {
            get => _testImgSrc;
            private set => SetProperty(ref _testImgSrc, value);
        }

        public bool IsCarouselBusy
        {
            get => _isCarouselBusy;
            private set => SetProperty(ref _isCarouselBusy, value);
        }

        public bool ShowPrice
        {
            get => _showPrice;
            // ShowExplanation depends on ShowPrice, so it is raised together with it.
            private set => SetProperty(ref _showPrice, value, () => RaisePropertyChanged(nameof(ShowExplanation)));
        }

        public bool ShowExplanation => ShowPrice && !string.IsNullOrWhiteSpace(_priceExplanation);

        public bool ShowServiceInfo => CarCategory != null && !CarCategory.IsBoat;

        /// <summary>
        /// A boat is booked without a payment method and only for now.
        /// </summary>
        public bool CanExecuteCommandsWithBoat => CarCategory == null || !CarCategory.IsBoat;

        public PaymentMethodViewModel PaymentMethod => Model.PaymentMethod;

        /// <summary>
        /// The button names the mode it switches to: "Now" while a later ride is set, "Later"
        /// otherwise.
        /// </summary>
        public string BookLaterText => Model.BookMode == BookMode.BookLater ? "Now" : "Later";

        public string ConfirmRideCommandText => Model.BookMode == BookMode.BookLater ? "SCHEDULE RIDE" : "CONFIRM RIDE";

        public DelegateCommand BookRideCommand { get; }

        public DelegateCommand BookLaterCommand { get; }

        public DelegateCommand ChangePaymentMethodCommand { get; }

        public DelegateCommand OnPriceExplanationCommand { get; }

        public override bool OnBackButtonPressed() => GoBack();

        public override async Task OnEnter(INavigationParameters parameters)
        {
            await base.OnEnter(parameters);

            var mode = parameters.GetValue<NavigationMode>("__NavigationStateMode");

            // When present, the parameter decides the flag. A back navigation without it keeps the
            // earlier value, so a return from the date choice still goes back to where the route
            // was picked. Any other entry without it clears the flag.
            if (parameters.ContainsKey("__navigationFromInitialState"))
            {
                NavigationFromInitialState = parameters.GetValue<bool>("__navigationFromInitialState");
            }
            else if (mode != NavigationMode.Back)
            {
                NavigationFromInitialState = false;
            }

            HideIdleMapControls();

            RaiseBookModeChanged();

            ShowViews(true);

            Model.ShowDriverPins();
            // The filter is a callback, so it follows the carousel. It gives null while there is
            // no category or the boat is selected.
            Model.StartDriversRefresh(() => CarCategory == null || CarCategory.IsBoat ? (long?)null : CarCategory.Id, null);

            // LoadAsync runs on every entry, back navigations included, so the categories and
            // prices are fetched again each time.
            await SafeExecuteAsync(LoadAsync);
        }

        public override Task OnExit(INavigationParameters parameters)
        {
            // Stops the refresh that OnEnter started before clearing the pins and the route.
            Model.StopDriversRefresh();
            Model.ShowOrHidePickupAndDropoffPins(false);
            Model.ClearMap(false, true);

            ShowViews(false);

            return base.OnExit(parameters);
        }

        /// <summary>
        /// Takes the payment method the wallet returns.
        /// </summary>
        public override bool OnNavigatedTo(INavigationParameters parameters)
        {
            // Returns false when the parameters carry no payment method. Returns true once the
            // method is stored on the model.
            if (!parameters.ContainsKey(nameof(PaymentMethodViewModel)))
            {
                return false;
            }

            Model.PaymentMethod = parameters.GetValue<PaymentMethodViewModel>(nameof(PaymentMethodViewModel));
            RaisePropertyChanged(nameof(PaymentMethod));

            return true;
        }

        /// <summary>
        /// Tapping the pickup or drop-off pin goes back to change that end only.
        /// </summary>
        public override async Task HandlePinClicked(PinClickedEventArgs args)
        {
            // A pin without a PinContext tag gives a null type and is ignored.
            var type = (args.Pin?.Tag as PinContext)?.Type;

            if (type == PinType.Pickup || type == PinType.Dropoff)
            {
                await Model.GoToState(ChooseLocationsMainPageState.Instance, new NavigationParameters
                {
                    { "LocationMode", type == PinType.Pickup ? LocationMode.OnlyPickup : LocationMode.OnlyDropOff }
                });
            }
        }

        public static void Initialize(MainPageViewModel model)
        {
            Instance = new ChooseVehicleMainPageState(model);
        }

        private ChooseVehicleMainPageState(MainPageViewModel model) : base(model)
        {
            // This command is disabled while loading or with no category. ObservesProperty
            // re-evaluates it whenever either property is raised.
            BookRideCommand = new DelegateCommand(async () =>
            {
                if (Model.BookMode == BookMode.BookLater)
                {
                    await Model.GoToState(ChooseDateTimePageState.Instance);
                }
                else
                {
                    await Model.GoToState(ConfirmPickupMainPageState.Instance);
                }
            }, () => !IsCarouselBusy && CarCategory != null)
                .ObservesProperty(() => IsCarouselBusy)
                .ObservesProperty(() => CarCategory);

            // Switching to a later ride goes on to choose its time; switching back stays here.
            // The categories are asked for again either way, since they depend on it.
            BookLaterCommand = new DelegateCommand(async () =>
            {
                if (Model.BookMode == BookMode.BookLater)
                {
                    Model.BookMode = BookMode.BookNow;
                    RaiseBookModeChanged();
                    await SafeExecuteAsync(LoadAsync);
                }
                else
                {
                    Model.BookMode = BookMode.BookLater;
                    RaiseBookModeChanged();
                    await Model.GoToState(ChooseDateTimePageState.Instance);
                }
            }, () => !IsCarouselBusy && CanExecuteCommandsWithBoat)
                .ObservesProperty(() => IsCarouselBusy)
                .ObservesProperty(() => CanExecuteCommandsWithBoat);

            ChangePaymentMethodCommand = new DelegateCommand(async () =>
            {
                // The wallet opens in select mode. The allowance from the last load is passed
                // along as "forceAllowElectronicPayments".
                await Model.NavigationService.NavigateToViewModelAsync<WalletPageViewModel>(new NavigationParameters
                {
                    { "useMode", "selectPaymentMethod" },
                    { "forceAllowElectronicPayments", Model.AllowElectronicPayments }
                });
            }, () => !IsCarouselBusy && CanExecuteCommandsWithBoat)
                .ObservesProperty(() => IsCarouselBusy)
                .ObservesProperty(() => CanExecuteCommandsWithBoat);

            OnPriceExplanationCommand = new DelegateCommand(async () =>
            {
                // The condition is checked here because the command itself has no can-execute
                // condition.
                if (ShowExplanation)
                {
                    await AboutDialogExtra.Show(_priceExplanation, "OK");
                }
            });

            GoBackCommand = new DelegateCommand(async () =>
            {
                // The cast gives the conditional's two branches a common type.
                await Model.GoBackToState(NavigationFromInitialState ?
                    (IMainPageState)InitialMainPageState.Instance :
                    ChooseLocationsMainPageState.Instance);
            });

            // Cancel goes forward to the idle state rather than back.
            CancelCommand = new DelegateCommand(async () => await Model.GoToState(InitialMainPageState.Instance));

            ForwardModelChanges(nameof(MainPageViewModel.PaymentMethod));

            AddView(new ChooseVehicleHeaderView(), Model.Page.AddHeader);
            AddView(new ChooseVehicleFooterView(), Model.Page.AddFooter);
            AddView(new ChooseVehicleOverlayView(), Model.Page.AddOverlay);
        }

        private void RaiseBookModeChanged()
        {
            RaisePropertyChanged(nameof(BookLaterText));
            RaisePropertyChanged(nameof(ConfirmRideCommandText));
        }

        /// <summary>
        /// Fills an empty pickup with the current location, then asks for the categories offered
        /// on the route, the price settings, the payment methods and the route itself, and draws
        /// the route with its pickup and drop-off pins.
        /// </summary>
        private async Task LoadAsync()
        {
            try
            {
                IsCarouselBusy = true;

                var booking = Model.BookingRequest;

                if (booking.PickupLocationViewModel == null)
                {
                    // The found location is stored in the booking, so later loads reuse it instead
                    // of looking it up again.
                    booking.PickupLocationViewModel = await GetCurrentAddressAsync();
                }

                var pickup = booking.PickupLocationViewModel;
                var dropoff = booking.DropoffLocationViewModel;

                // All four requests start before any await, so they run together. Task.WhenAll
                // rethrows the first failure, which SafeExecuteAsync shows in a dialog.
                var servicesTask = Model.ApiServices.GetAvailableServicesV2(DateTime.Now, pickup, dropoff, Model.BookMode == BookMode.BookLater);
                var configurationTask = Model.ApiServices.GetAppConfigurationAuthorized();
                var paymentMethodsTask = Model.PassengerService.GetPaymentMethods(false, true);
                var directionsTask = Model.GoogleMapsService.GetDirections(pickup.Geography, dropoff.Geography);

                await Task.WhenAll(servicesTask, configurationTask, paymentMethodsTask, directionsTask);

                // After WhenAll every task has completed, so reading Result does not block.
                var services = servicesTask.Result;
                var configuration = configurationTask.Result;

                // A missing minimum becomes 0 hours.
                Model.MinBookHours = services.BookLaterMinimumBookingHours ?? 0;
                Model.AllowElectronicPayments = services.AllowElectronicPayments;
                _priceExplanation = configuration?.PriceExplanation;
                ShowPrice = configuration?.ShowPriceOnClients ?? false;

                var categories = new List<CarCategoryItem>();

                foreach (var car in services.CarViewModelForTransfers ?? Enumerable.Empty<Rensaria.Services.Internals.CarViewModelForTransfer>())
                {
                    // Service families are fetched one car at a time, each awaited before the
                    // next.
                    var family = await Model.PassengerService.GetCarServiceFamily(car.Id);
                    // The picture name comes from the family name in lower case, e.g. family
                    // "Sedan" looks for "carclass_sedan.png".
                    var asset = family == null ? null : Model.CarCarouselAssets?.FirstOrDefault(x => x.Name == $"carclass_{family.Name.ToLowerInvariant()}.png");

                    // A category the app has no picture for cannot be shown in the carousel.
                    if (asset == null)
                    {
                        continue;
                    }

                    categories.Add(new CarCategoryItem
                    {
                        Id = car.Id,
                        Description = family.Description,
                        EstimatedPrice = car.EstimatedPrice,
                        MaxLuggages = family.MaxLuggages,
                        MaxPassengers = family.MaxPassengers,
                        Bitmap = asset.Bitmap
                    });
                }

                var boatAsset = services.HasBoatService ? Model.CarCarouselAssets?.FirstOrDefault(x => x.Name == BoatImage) : null;

                if (boatAsset != null)
                {
                    categories.Add(new CarCategoryItem
                    {
                        IsBoat = true,
                        Description = "Boat",
                        Bitmap = boatAsset.Bitmap
                    });
                }

                // This runs after AllowElectronicPayments is set from this load, so the choice of
                // payment method follows the current route's rule.
                SelectPaymentMethod(paymentMethodsTask.Result?.Items);

                _categories = categories;
                TestImgSrc = categories.Select(x => new SKBitmapImageSource { Bitmap = x.Bitmap }).ToArray();

                // The category booked before stays selected when it is still offered.
                var index = categories.FindIndex(x => !x.IsBoat && x.Id == booking.TorrizoCategoryId);
                // FindIndex gives -1 when the earlier category is no longer offered, and the
                // carousel then starts at 0. The boat never matches, since it has no id.
                _carCategoryIndex = index < 0 ? 0 : index;
                RaisePropertyChanged(nameof(CarCategoryIndex));

                DrawRoute(pickup, dropoff, directionsTask.Result);

                await Model.UpdateDriversEstimatedTimesAsync();
                // The index was written through its field, so the category is applied here
                // explicitly, after the estimated times are updated.
                OnCarCategoryChanged();

                // With one category on offer now, the passenger takes it or leaves the booking.
                if (categories.Count == 1 && !categories[0].IsBoat && Model.BookMode == BookMode.BookNow)
                {
                    // The popup binds to this state. Accepting only closes the popups; declining
                    // also returns to the idle state.
                    await PopupNavigation.Instance.PushAsync(new VehicleCategoryConfirmationPopup
                    {
                        BindingContext = this,
                        AcceptCommand = new DelegateCommand(async () => await PopupNavigation.Instance.SafePopAllAsync()),
                        DeclineCommand = new DelegateCommand(async () =>
                        {
                            await PopupNavigation.Instance.SafePopAllAsync();
                            await Model.GoToState(InitialMainPageState.Instance);
                        })
                    });
                }
            }
            finally
            {
                // IsCarouselBusy is cleared in finally, so the commands re-enable even when a
                // request fails.
                IsCarouselBusy = false;
            }
        }

        /// <summary>
        /// Keeps the chosen payment method while the passenger still has it. Otherwise the
        /// default one is taken, or cash when electronic payments are not allowed here.
        /// </summary>
        private void SelectPaymentMethod(IEnumerable<PaymentMethodViewModel> items)
        {
            // A null list counts as empty, and disabled methods are never kept or chosen.
            var methods = (items ?? Enumerable.Empty<PaymentMethodViewModel>()).Where(x => x.IsEnabled).ToList();
            var current = Model.PaymentMethod;

            // A method matches by type and card id. Methods without a card compare null with null,
            // so for example a stored cash method matches a cash entry in the list.
            if (current != null && current != PaymentMethodViewModel.Empty &&
                methods.Any(x => x.Type == current.Type && x.CardInfo?.Id == current.CardInfo?.Id) &&
                (Model.AllowElectronicPayments || current.PaymentMethodType == PaymentMethodExtended.Cash))
            {
                return;
            }

            // With electronic payments allowed, the default method is chosen, else the first.
            // Otherwise the first cash method is chosen.
            var selected = Model.AllowElectronicPayments ?
                methods.FirstOrDefault(x => x.IsDefault) ?? methods.FirstOrDefault() :
                methods.FirstOrDefault(x => x.PaymentMethodType == PaymentMethodExtended.Cash);

            // Empty is stored when nothing fits. The check above never keeps Empty, so the next
            // load chooses again.
            Model.PaymentMethod = selected ?? PaymentMethodViewModel.Empty;
        }

        private void OnCarCategoryChanged()
        {
            if (_categories.Count == 0)
            {
                CarCategory = null;
                return;
            }

            // The index is clamped to the list, e.g. 5 with three categories gives 2, and -1 gives
            // 0.
            var category = _categories[Math.Max(0, Math.Min(CarCategoryIndex, _categories.Count - 1))];
            CarCategory = category;

            if (category.IsBoat)
            {
                // The boat leaves the booking's category id and the map unchanged.
                return;
            }

            Model.BookingRequest.TorrizoCategoryId = category.Id;
            Model.UpdateMapForCategoryChange(category.Id, null);
        }

        /// <summary>
        /// Draws the route and the two end pins, the pickup with the nearest driver's minutes and
        /// the drop-off with the ride's, and fits the map to the route.
        /// </summary>
        private void DrawRoute(TorrizoLocationViewModel pickup, TorrizoLocationViewModel dropoff, GoogleMapsDirections directions)
        {
            var pickupPosition = new Position(pickup.Geography.Lat, pickup.Geography.Lng);
            var dropoffPosition = new Position(dropoff.Geography.Lat, dropoff.Geography.Lng);
            // Sums the leg durations of the first route, in seconds. The sum is null when there is
            // no route.
            var rideSeconds = directions?.Routes?.FirstOrDefault()?.Legs?.Sum(l => l.Duration.Value);
            var driverSeconds = CarCategory == null || CarCategory.IsBoat ? null : Model.GetMinimumEstimatedTime(CarCategory.Id);
            var polyline = Model.CreatePolyline(directions);

            // The map is cleared before the new pins and route are added on the main thread.
            Model.ClearMap(false, true);

            Device.BeginInvokeOnMainThread(() =>
            {
                // Seconds become whole minutes rounded half up: 150 s gives 2.5 + 0.5, so "3". An
                // unknown time shows "-".
                Model.SetPickupPin(pickupPosition, driverSeconds == null ? "-" : $"{(int)(driverSeconds.Value / 60d + 0.5):F0}");
                Model.SetDropoffPin(dropoffPosition, rideSeconds == null ? "-" : $"{(int)(rideSeconds.Value / 60d + 0.5):F0}");

                if (polyline != null)
                {
                    Model.AddPolyline(polyline);
                }
            });

            // The map is centred between the two ends, with room for both.
            Model.RecenterTo = new LatLng
            {
                Lat = (pickup.Geography.Lat + dropoff.Geography.Lat) / 2d,
                Lng = (pickup.Geography.Lng + dropoff.Geography.Lng) / 2d
            };
            // The radius is 0.6 of the straight-line distance, with a floor of 500 m. Ends 2 km
            // apart give 1200 m; ends 500 m apart give 300 m, raised to 500 m.
            Model.RecenterDistance = new Distance(Math.Max(500d, DistanceInMeters(pickup.Geography, dropoff.Geography) * 0.6));
            Model.RecenterCommand.Execute(Model.RecenterTo);
        }

        /// <summary>
        /// The current location with the address found for it; the address stays empty when the
        /// lookup fails.
        /// </summary>
        private async Task<TorrizoLocationViewModel> GetCurrentAddressAsync()
        {
            var location = await Model.GetCurrentLocationAsync();

            try
            {
                await FillAddressAsync(location);
            }
            catch (Exception exception)
            {
                // A failed address lookup is only reported, and the location is returned without
                // an address.
                Model.TrackError(exception);
            }

            return location;
        }

        private static double DistanceInMeters(LatLng from, LatLng to)
        {
            // This is the haversine formula with a mean Earth radius of 6371 km. Degrees are
            // converted to radians by multiplying by π/180.
            const double earthRadius = 6371000d;
            var dLat = (to.Lat - from.Lat) * Math.PI / 180d;
            var dLng = (to.Lng - from.Lng) * Math.PI / 180d;
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                    Math.Cos(from.Lat * Math.PI / 180d) * Math.Cos(to.Lat * Math.PI / 180d) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);

            // Atan2 turns the haversine term into the central angle in radians. The angle times
            // the radius gives the distance in metres.
            return earthRadius * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        /// <summary>
        /// A vehicle category as the footer shows it. The boat has no category id.
        /// </summary>
        public sealed class CarCategoryItem
        {
            /// <summary>
            /// The boat keeps the default id of 0.
            /// </summary>
            public long Id { get; set; }

            public bool IsBoat { get; set; }

            public string Description { get; set; }

            public decimal? EstimatedPrice { get; set; }

            /// <summary>
            /// The estimate rounded to whole euros, e.g. "~ €12"; empty without one.
            /// </summary>
            public string DisplayPrice => EstimatedPrice.HasValue ? $"~ €{Math.Round(EstimatedPrice.Value, 0):F0}" : string.Empty;

            public int MaxLuggages { get; set; }

            public int MaxPassengers { get; set; }

            /// <summary>
            /// The picture drawn in the carousel, taken from the matching asset.
            /// </summary>
            internal SKBitmap Bitmap { get; set; }
        }
    }
}
