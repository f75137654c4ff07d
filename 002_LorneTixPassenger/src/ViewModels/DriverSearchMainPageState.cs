/*
 * Runs the main page while a booking request waits for a driver. On entry it shows a footer and a
 * scanner overlay on the map, keeps the scanner's region matched to the map camera, and starts a
 * three-minute timeout. OnExit disposes both subscriptions, stops the scanner and hides the views.
 * The footer is bound to this object, and its commands switch between the searching and
 * cancel-confirmation flags. When the timeout fires, or a cancel is rejected, the server's client
 * status decides which state the page moves to next.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorneTix.Passenger.Controls;
using LorneTix.Passenger.Events;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.Views;
using LorneTix.Passenger.Views.Popups;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Exceptions;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace LorneTix.Passenger.ViewModels
{
    public sealed class DriverSearchMainPageState : MainPageStateBase
    {
        private bool _searchingForDriver;
        private bool _cancelSearchingForDriver;
        /// <summary>
        /// Pickup location captured in OnEnter so that later layout changes recenter on it.
        /// </summary>
        private LatLng _recenterTo;
        private IDisposable _mapSubscription;
        private IDisposable _searchTimeoutSub;
        /// <summary>
        /// Echoed back to the vehicle-choice state when the request is cancelled, so that state
        /// receives the same origin flag it was reached with.
        /// </summary>
        private bool _navigationFromInitialState;
        /// <summary>
        /// Created in StartScanForDrivers and cancelled and cleared in StopScanForDrivers.
        /// </summary>
        private CancellationTokenSource _scannerSource;
        private readonly View _footer;
        private readonly Scanner _scanner;

        public static DriverSearchMainPageState Instance { get; private set; }

        public override bool IsNavBarVisible => false;

        public override string NavBarTitle => string.Empty;

        public override bool IsNavCancelVisible => false;

        public override bool IsNavNavVisible => false;

        public override GridLength MapHeight => new GridLength(1, GridUnitType.Star);

        public override bool IsMenuButtonVisible => false;

        public override bool IsRecenterButtonVisible => false;

        public override bool IsChooseVehicleCtrlVisible => false;

        /// <summary>
        /// Set together with CancelSearchingForDriver by OnEnter and the footer commands, and kept
        /// as opposites.
        /// </summary>
        public bool SearchingForDriver
        {
            get
            {
                return _searchingForDriver;
            }
            set
            {
                SetProperty(ref _searchingForDriver, value);
            }
        }

        public bool CancelSearchingForDriver
        {
            get
            {
                return _cancelSearchingForDriver;
            }
            set
            {
                SetProperty(ref _cancelSearchingForDriver, value);
            }
        }

        public DelegateCommand CancelBookingRequestCommand { get; }

        public DelegateCommand CancelCancelBookingRequestCommand { get; }

        public DelegateCommand ConfirmCancelBookingRequestCommand { get; }

        public override bool OnBackButtonPressed() => false;

        public override void OnLayoutChanged(LayoutContext ctx)
        {
            Model?.RecenterCommand.Execute(_recenterTo);
        }

        public override Task OnEnter(INavigationParameters parameters)
        {
            Model.IsObnozaFoodVisible = false;
            Model.IsFoodHistoryVisible = false;
            Model.EventAggregator.GetEvent<BookLaterAvailabilityEvent>().Publish(false);
            _ = parameters.GetValue<NavigationMode>("__NavigationStateMode");
            // Defaults to false when the key is absent, so entry from any other path counts as not
            // coming from the initial state.
            _navigationFromInitialState = parameters.ContainsKey("__navigationFromInitialState") && parameters.GetValue<bool>("__navigationFromInitialState");
            _footer.IsVisible = true;
            _scanner.IsVisible = true;
            Model.IsToggleMapTypeButtonVisible = false;
            Model.IsMarkerVisible = false;
            SearchingForDriver = true;
            CancelSearchingForDriver = false;
            _recenterTo = Model.BookingRequest.PickupLocationViewModel.Geography;

            // Any subscriptions left from an earlier entry are released first, so re-entering
            // without an exit does not stack camera handlers or leave a second timeout pending.
            _mapSubscription?.Dispose();
            _mapSubscription = null;

            _searchTimeoutSub?.Dispose();
            _searchTimeoutSub = null;

            // Starting the scan sets the scanner region straight away. The camera-idle
            // subscription then keeps that region current each time the map stops moving.
            StartScanForDrivers();
            _mapSubscription = Observable
                .FromEventPattern<CameraIdledEventArgs>(Model.Map, "CameraIdled")
                .Subscribe(x =>
                {
                    UpdateScanForDrivers();
                });

            // Fires once after three minutes. Disposing it in OnExit or on re-entry drops the
            // pending timeout. OnSearchTimeoutAsync catches its own exceptions, so nothing escapes
            // from the async callback.
            _searchTimeoutSub = Observable
                .Timer(TimeSpan.FromMinutes(3))
                .Subscribe(async x =>
                {
                    await OnSearchTimeoutAsync();
                });

            return Task.CompletedTask;
        }

        public override Task OnExit(INavigationParameters parameters)
        {
            _mapSubscription?.Dispose();
            _mapSubscription = null;

            _searchTimeoutSub?.Dispose();
            _searchTimeoutSub = null;

            StopScanForDrivers();

            // The views are only hidden, not removed, because the constructor adds them to the
            // page once for the life of the instance.
            _footer.IsVisible = false;
            _scanner.IsVisible = false;

            return base.OnExit(parameters);
        }

        /// <summary>
        /// With an empty status (null, or both ResourceType and JsonData blank), it returns to the
        /// initial state and then raises a no-drivers notification. A deleted user has local data
        /// cleared and is sent to the welcome page by absolute URI. A booking status returns to the
        /// initial state and is restored from that status. Any other status leaves the page
        /// searching. Errors are only tracked, not shown.
        /// </summary>
        private async Task OnSearchTimeoutAsync()
        {
            try
            {
                var clientStatus = await Model.ApiServices.GetClientStatus();
                if (clientStatus == null || (string.IsNullOrWhiteSpace(clientStatus.ResourceType) && string.IsNullOrWhiteSpace(clientStatus.JsonData)))
                {
                    var data = new Dictionary<string, object>
                    {
                        { "Type", "CanceledTorrizoBookingRequestNoAvailableDrivers" }
                    };

                    // The state change comes before the notification, so the notification is
                    // processed after the page has left this state.
                    await Model.GoToState(InitialMainPageState.Instance, null);
                    Model.ProcessNotification(data);
                }
                else if (clientStatus.ResourceType == "USER" && clientStatus.Status == "DELETED")
                {
                    await Model.PassengerService.ClearLocalData();
                    await Model.NavigationService.SafeNavigateAsync(new Uri("app://com.lornetix.passenger/Navigation/" + NavigationHelper.PageOfViewModel<WelcomePageViewModel>(), UriKind.Absolute));
                }
                else if (clientStatus.ResourceType == "TorrizoBooking")
                {
                    await Model.GoToState(InitialMainPageState.Instance, null);
                    await Model.RestoreFromClientStatusAsync(clientStatus);
                }
            }
            catch (Exception ex)
            {
                Model.TrackError(ex);
            }
        }

        /// <summary>
        /// Must run before Instance is read. Calling it again builds a new instance, which adds
        /// another footer and scanner to the page.
        /// </summary>
        public static void Initialize(MainPageViewModel model)
        {
            Instance = new DriverSearchMainPageState(model);
        }

        private DriverSearchMainPageState(MainPageViewModel model) : base(model)
        {
            // Switches the footer from searching to asking for cancel confirmation. The request
            // itself stays active until the confirm command runs.
            CancelBookingRequestCommand = new DelegateCommand(() =>
            {
                CancelSearchingForDriver = true;
                SearchingForDriver = false;
            });

            CancelCancelBookingRequestCommand = new DelegateCommand(() =>
            {
                SearchingForDriver = true;
                CancelSearchingForDriver = false;
            });

            // The async lambda relies on CancelTorrizoBookingRequestAsync catching every exception
            // itself, since nothing awaits the command.
            ConfirmCancelBookingRequestCommand = new DelegateCommand(async () =>
            {
                await CancelTorrizoBookingRequestAsync();
            });

            _footer = new DriverSearchFooterView
            {
                BindingContext = this,
                IsVisible = false
            };

            // InputTransparent lets touches pass through the overlay to the map underneath.
            _scanner = new Scanner
            {
                InputTransparent = true,
                LineColor = Color.Aqua,
                IsVisible = false
            };

            Model.Page.AddFooter(_footer);
            Model.Page.AddContent(_scanner);
        }

        private void StartScanForDrivers()
        {
            _scannerSource = new CancellationTokenSource();
            Task.Run(async () =>
            {
            }, _scannerSource.Token);

            // Hides the user's location marker while scanning. StopScanForDrivers turns it back
            // on.
            Model.Map.MyLocationEnabled = false;
            _scanner.Start();

            UpdateScanForDrivers();
        }

        private void StopScanForDrivers()
        {
            _scannerSource?.Cancel();
            _scannerSource = null;
            _scanner.Stop();
            Model.HideDriverPins();
            Model.Map.MyLocationEnabled = true;
        }

        private void UpdateScanForDrivers()
        {
            // Region can be null before the map has a camera, and then the scanner keeps its
            // previous region.
            var region = Model.Map.Region;
            if (region != null)
            {
                // Example: FarLeft (lat 50.2, lon 10) and FarRight lon 10.5 give width 0.5.
                // NearLeft lat 50 gives height 50 − 50.2 = −0.2.
                var width = (float)(region.FarRight.Longitude - region.FarLeft.Longitude);
                var height = (float)(region.NearLeft.Latitude - region.FarLeft.Latitude);
                _scanner.SetRegion(width, height, (float)region.NearLeft.Longitude, (float)region.FarLeft.Latitude);
            }
        }

        /// <summary>
        /// IsBusy is raised for the whole operation and always cleared in finally. On success it
        /// goes back to the vehicle-choice state, passing the origin flag. Navigation failures and
        /// other errors are shown in a dialog. An INVALID_STATUS rejection moves to the initial
        /// state, then restores from the server's client status unless that status is empty.
        /// </summary>
        private async Task CancelTorrizoBookingRequestAsync()
        {
            try
            {
                Model.IsBusy = true;
                await Model.ApiServices.CancelTorrizoBookingRequest(Model.BookingRequest.RequestId);

                await Model.GoBackToState(ChooseVehicleMainPageState.Instance, new NavigationParameters
                {
                    {
                        "__navigationFromInitialState", _navigationFromInitialState
                    }
                });
            }
            catch (NavigationException nex)
            {
                await DialogPopup.ShowError(nex.Message, nex.InnerException?.Message);
            }
            catch (BusinessException bex) when (bex.StatusCode == "INVALID_STATUS")
            {
                if (bex.StatusCode == "INVALID_STATUS")
                {
                    // The move to the initial state happens before the status is fetched, so the
                    // page has left this state even if the status turns out empty.
                    await Model.GoToState(InitialMainPageState.Instance, null);
                    var clientStatus = await Model.ApiServices.GetClientStatus();
                    if (clientStatus == null || (string.IsNullOrWhiteSpace(clientStatus.ResourceType) && string.IsNullOrWhiteSpace(clientStatus.JsonData)))
                    {
                        return;
                    }

                    await Model.RestoreFromClientStatusAsync(clientStatus);
                }
            }
            catch (Exception ex)
            {
                await DialogPopup.ShowError("Error", ex.Message);
            }
            finally
            {
                Model.IsBusy = false;
            }
        }

        private void RemovePinsStartingWith(string label)
        {
        }
    }
}
