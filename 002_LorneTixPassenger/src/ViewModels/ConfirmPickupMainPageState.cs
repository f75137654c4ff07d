/*
 * Drives the map step where the passenger sets the pickup point under a fixed marker and sends the
 * ride request. OnEnter seeds the marker location and address from the booking's pickup, zooms the
 * map to 0.2 km around it and subscribes to map stops, each of which runs ReverseGeocodeAsync on
 * the new centre. OnExit disposes that subscription and sets it to null, which is how
 * ReverseGeocodeAsync drops results that arrive too late. The confirm command is blocked while a
 * lookup or a send runs. ConfirmPickupAsync then books a boat, or checks the payment method and
 * sends a driver request, and moves to the idle state or the driver search.
 */
using System;
using System.Threading.Tasks;
using LorneTix.Passenger.Events;
using LorneTix.Passenger.Views;
using LorneTix.Passenger.Views.Popups;
using PayPal.Forms;
using Prism.Commands;
using Prism.Navigation;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Internals;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using PaymentMethodViewModel = LorneTix.Passenger.Models.PaymentMethodViewModel;

namespace LorneTix.Passenger.ViewModels
{
    /// <summary>
    /// Map page state where the exact pickup point is set under the marker and the ride request
    /// is sent. A ride for now goes on to the driver search; a scheduled ride or a boat ends on
    /// the idle map. One shared instance per page model, created by Initialize.
    /// </summary>
    public sealed class ConfirmPickupMainPageState : MainPageStateBase
    {
        /// <summary>
        /// Subscription to map stops; it is non-null only between OnEnter and OnExit, and
        /// ReverseGeocodeAsync reads that to know whether the state is still active.
        /// </summary>
        private IDisposable _mapSubscription;
        /// <summary>
        /// Location last applied under the marker, seeded from the booking's pickup on entry; it
        /// may be null, and then the booking's pickup is left unchanged on confirm.
        /// </summary>
        private TorrizoLocationViewModel _mapLocation;
        private string _mapLocationAddress;
        private bool _isMapBusy;
        /// <summary>
        /// Plain field, not a notifying property, so each change must be followed by
        /// RaiseCanExecuteChanged for the command to see it.
        /// </summary>
        private bool _isSending;

        public static ConfirmPickupMainPageState Instance { get; private set; }

        public override string NavBarTitle => "Confirm Pickup";

        public override bool IsNavCancelVisible => true;

        public override GridLength MapHeight => new GridLength(1, GridUnitType.Star);

        public override bool IsMenuButtonVisible => false;

        public override bool IsRecenterButtonVisible => true;

        public override bool IsChooseVehicleCtrlVisible => false;

        public override bool IsConfirmPickupCtrlVisible => true;

        public string LocationAddressTitle => "MOVE THE MAP TO SET YOUR PICKUP POINT";

        public string PickupAddressPlaceholder => "Pickup: My current location";

        /// <summary>
        /// The address under the marker, looked up each time the map stops moving.
        /// </summary>
        public string MapLocationAddress
        {
            get => _mapLocationAddress;
            set => SetProperty(ref _mapLocationAddress, value);
        }

        /// <summary>
        /// True while the address under the marker is being looked up.
        /// </summary>
        public bool IsMapBusy
        {
            get => _isMapBusy;
            set => SetProperty(ref _isMapBusy, value);
        }

        public DelegateCommand ConfirmPickupCommand { get; }

        public override bool OnBackButtonPressed() => GoBack();

        public override async Task OnEnter(INavigationParameters parameters)
        {
            await base.OnEnter(parameters);

            var pickup = Model.BookingRequest.PickupLocationViewModel;

            _mapLocation = pickup;
            MapLocationAddress = DisplayName(pickup);

            Model.IsObnozaFoodVisible = false;
            Model.IsFoodHistoryVisible = false;
            Model.IsToggleMapTypeButtonVisible = false;
            Model.IsWhereToVisible = false;
            Model.HideDriverPins();
            Model.ShowOrHidePickupAndDropoffPins(false);
            Model.MarkerImage = "pickup.png";
            Model.IsMarkerVisible = true;

            ShowViews(true);

            // Drops any earlier subscription first, so entering again without an exit still leaves
            // only one lookup handler on the map.
            _mapSubscription?.Dispose();
            _mapSubscription = WhenMapStops(ReverseGeocodeAsync);

            // The target is null when the booking has no pickup yet.
            Model.RecenterTo = pickup?.Geography;
            Model.RecenterDistance = Distance.FromKilometers(0.2);
            Model.RecenterCommand.Execute(Model.RecenterTo);
        }

        public override Task OnExit(INavigationParameters parameters)
        {
            _mapSubscription?.Dispose();
            _mapSubscription = null;

            Model.IsMarkerVisible = false;
            IsMapBusy = false;

            ShowViews(false);

            return base.OnExit(parameters);
        }

        public static void Initialize(MainPageViewModel model)
        {
            Instance = new ConfirmPickupMainPageState(model);
        }

        private ConfirmPickupMainPageState(MainPageViewModel model) : base(model)
        {
            // The command stays disabled while the request is on its way, so it is sent once.
            ConfirmPickupCommand = new DelegateCommand(async () =>
            {
                try
                {
                    _isSending = true;
                    // ObservesProperty only watches IsMapBusy, so the change to _isSending has to
                    // be announced here by hand.
                    ConfirmPickupCommand.RaiseCanExecuteChanged();
                    await SafeExecuteAsync(ConfirmPickupAsync);
                }
                finally
                {
                    // In the finally block, the command is enabled again even when the send
                    // throws.
                    _isSending = false;
                    ConfirmPickupCommand.RaiseCanExecuteChanged();
                }
            }, () => !IsMapBusy && !_isSending)
                .ObservesProperty(() => IsMapBusy);

            // Back returns to the date picker for a scheduled ride, otherwise to the vehicle
            // choice.
            GoBackCommand = new DelegateCommand(async () =>
            {
                await Model.GoBackToState(Model.BookMode == BookMode.BookLater ?
                    (IMainPageState)ChooseDateTimePageState.Instance :
                    ChooseVehicleMainPageState.Instance);
            });

            CancelCommand = new DelegateCommand(async () => await Model.GoToState(InitialMainPageState.Instance));

            AddView(new ConfirmPickupHeaderView(), Model.Page.AddHeader);
            AddView(new ConfirmPickupFooterView(), Model.Page.AddFooter);
        }

        /// <summary>
        /// Sends the request with the place under the marker as pickup, the chosen category and
        /// payment method, and the pickup time chosen for a later ride.
        /// </summary>
        private async Task ConfirmPickupAsync()
        {
            var booking = Model.BookingRequest;
            var category = ChooseVehicleMainPageState.Instance.CarCategory;
            var bookLater = Model.BookMode == BookMode.BookLater;
            // A ride for now uses the current local time as its pickup time.
            var pickUpDateTime = bookLater ? ChooseDateTimePageState.Instance.PickUpDateTime : DateTime.Now;

            if (_mapLocation != null)
            {
                booking.PickupLocationViewModel = _mapLocation;
            }

            // A null category counts as not a boat; the boat path skips the payment check and
            // sends no payment data.
            if (category != null && category.IsBoat)
            {
                await Model.ApiServices.AddBoatBookingRequest(new BoatBookingRequestBindingModel
                {
                    PickupLocation = booking.PickupLocationViewModel,
                    DropoffLocation = booking.DropoffLocationViewModel,
                    PickUpDateTime = TorrizoDateTimeViewModel.FromDateTime(pickUpDateTime)
                });

                await Model.GoToState(InitialMainPageState.Instance);
                await DialogPopup.ShowSuccess("YOUR BOAT IS BOOKED!", "we will contact you shortly");
                return;
            }

            var paymentMethod = Model.PaymentMethod;

            // Both a missing method and the Empty value stop the send here; the state is not left,
            // so the passenger can pick one and confirm again.
            if (paymentMethod == null || paymentMethod == PaymentMethodViewModel.Empty)
            {
                await DialogPopup.ShowWarning("PAYMENT METHOD", "please choose how you will pay for your ride");
                return;
            }

            // Only the field for the chosen method is filled: the card id for a credit card, the
            // PayPal metadata id for PayPal; the other gets an empty string.
            var request = await Model.ApiServices.AddTorrizoDriverBookingRequest(new TorrizoDriverBookingRequestForClientBindingModel
            {
                PickupLocation = booking.PickupLocationViewModel,
                DropoffLocation = booking.DropoffLocationViewModel,
                BookingMode = TorrizoBookingMode.Auto,
                TorrizoCategoryId = booking.TorrizoCategoryId,
                PaymentMethod = paymentMethod.PaymentMethodType,
                StripeCardId = paymentMethod.PaymentMethodType == PaymentMethodExtended.CreditCard ? paymentMethod.CardInfo?.Id : string.Empty,
                PayPalClientMetadataId = paymentMethod.PaymentMethodType == PaymentMethodExtended.PayPal ? CrossPayPalManager.Current.ClientMetadataId : string.Empty,
                PickUpDateTime = TorrizoDateTimeViewModel.FromDateTime(pickUpDateTime),
                BookLater = bookLater
            });

            booking.RequestId = request.Id;
            // The first argument is true for a ride now; with no category the logged price is 0.
            Model.FacebookEventService.LogBooking(!bookLater, (double)(category?.EstimatedPrice ?? 0m));

            if (bookLater)
            {
                await Model.GoToState(InitialMainPageState.Instance);
                // Runs after the move to the idle map, so the trips list with the "UPCOMING" key
                // is refreshed to show the new scheduled ride.
                Model.EventAggregator.GetEvent<RefreshTripsEvent>().Publish("UPCOMING");
                // The format gives the weekday name, day and month without leading zeros, and
                // 24-hour time.
                await DialogPopup.ShowSuccess("YOUR RIDE IS SCHEDULED!", pickUpDateTime.ToString("dddd d/M HH:mm"));
                return;
            }

            // The vehicle state's flag goes on to the driver search under this key.
            await Model.GoToState(DriverSearchMainPageState.Instance, new NavigationParameters
            {
                { "__navigationFromInitialState", ChooseVehicleMainPageState.Instance.NavigationFromInitialState }
            });
        }

        private async Task ReverseGeocodeAsync(TorrizoLocationViewModel location)
        {
            try
            {
                // Setting this disables the confirm command through its ObservesProperty link
                // until the lookup ends.
                IsMapBusy = true;
                await FillAddressAsync(location);
            }
            catch (Exception exception)
            {
                // A failed lookup is only tracked; the code below still takes the location with
                // whatever Name or Address it holds.
                Model.TrackError(exception);
            }
            finally
            {
                IsMapBusy = false;
            }

            // A lookup that ends after the state was left is dropped.
            if (_mapSubscription == null)
            {
                return;
            }

            _mapLocation = location;
            // The place name is shown when there is one, otherwise the street address.
            MapLocationAddress = location.Name ?? location.Address;
        }
    }
}
