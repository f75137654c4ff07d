/*
 * Drives the map step from the driver's assignment until the trip starts. OnEnter hides the idle
 * map controls and driver pins, shows this state's header, footer and overlay, centres on the
 * assigned booking's pickup and starts the driver updates; OnExit stops them, clears the trip from
 * the map and hides the views. The bound properties read straight from the page model, and the
 * constructor passes that model's change notifications on. Cancel asks the server for a fee, then
 * confirms in a popup before cancelling; call, chat and menu hand off to the dialer and the page
 * model.
 */
using System;
using System.Threading.Tasks;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.Views;
using LorneTix.Passenger.Views.Popups;
using Prism.Commands;
using Prism.Navigation;
using Rensaria.Services.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace LorneTix.Passenger.ViewModels
{
    /// <summary>
    /// Map page state from the driver's assignment until the trip starts: the driver, the car
    /// and the route to the pickup, followed on the map, with call, chat and cancel. One shared
    /// instance per page model, created by Initialize.
    /// </summary>
    public sealed class DriverFoundMainPageState : MainPageStateBase
    {
        public static DriverFoundMainPageState Instance { get; private set; }

        public override string NavBarTitle => "Your Driver";

        public override string NavBarButtonImage => "burger_onmap.png";

        public override GridLength MapHeight => new GridLength(1, GridUnitType.Star);

        public override bool IsMenuButtonVisible => false;

        public override bool IsRecenterButtonVisible => true;

        public override bool IsChooseVehicleCtrlVisible => false;

        /// <summary>
        /// Reads through to the page model on each get; views learn of changes only through
        /// ForwardModelChanges in the constructor.
        /// </summary>
        public AssignedBookingData AssignedBookingData => Model.AssignedBookingData;

        public string AssignedBookingCategoryImage => Model.AssignedBookingCategoryImage;

        public string MessageIcon => Model.MessageIcon;

        public Color MessageColor => Model.MessageColor;

        public DelegateCommand<long?> CancelRideCommand { get; }

        public DelegateCommand<string> ContactDriverCommand { get; }

        public DelegateCommand<long?> ChatCommand { get; }

        public DelegateCommand MenuCommand { get; }

        /// <summary>
        /// The ride can only be left by cancelling it.
        /// </summary>
        public override bool OnBackButtonPressed() => false;

        public override async Task OnEnter(INavigationParameters parameters)
        {
            await base.OnEnter(parameters);

            HideIdleMapControls();
            Model.HideDriverPins();

            ShowViews(true);

            // Null when there is no assigned booking or it has no pickup.
            Model.RecenterTo = Model.AssignedBookingData?.PickupLocation?.Geography;
            Model.RecenterCommand.Execute(Model.RecenterTo);

            // The driver is looked up at once and then every refresh interval until the state is
            // left.
            StartDriverUpdates(nameof(DriverFoundMainPageState));

            await Model.UpdateDriverLocationAsync(nameof(DriverFoundMainPageState));
        }

        public override Task OnExit(INavigationParameters parameters)
        {
            // Stops the periodic lookups started in OnEnter before the trip is removed from the
            // map.
            StopDriverUpdates();

            RemoveTripFromMap();

            ShowViews(false);

            return base.OnExit(parameters);
        }

        public static void Initialize(MainPageViewModel model)
        {
            Instance = new DriverFoundMainPageState(model);
        }

        private DriverFoundMainPageState(MainPageViewModel model) : base(model)
        {
            // The fee, if any, is told before the passenger confirms.
            CancelRideCommand = new DelegateCommand<long?>(async bookingId =>
            {
                // A null booking id from the view does nothing.
                if (!bookingId.HasValue)
                {
                    return;
                }

                await SafeExecuteAsync(async () =>
                {
                    // A null or zero fee gives the plain question; a fee of 2.5 gives "€2.50"
                    // through the F2 format.
                    var fee = await ((IClientService)Model.ApiServices).GetCancelTorrizoBookingFee(bookingId.Value);
                    var message = fee.HasValue && fee.Value > 0m
                        ? $"Are you sure you want to cancel your ride ? You will be charged with a €{fee.Value:F2} fee upon cancelation."
                        : "Are you sure you want to cancel your ride ?";

                    // "Yes" cancels on the server, and only after that call returns closes the
                    // popups and goes to the idle map; "No" only closes the popups.
                    await ConfirmationPopup.Show(message, "Yes", "No",
                        async () =>
                        {
                            await SafeExecuteAsync(async () =>
                            {
                                await ((IClientService)Model.ApiServices).CancelTorrizoBooking(bookingId.Value);
                                await PopupNavigation.Instance.SafePopAllAsync();
                                await Model.GoToState(InitialMainPageState.Instance);
                            });
                        },
                        async () =>
                        {
                            await PopupNavigation.Instance.SafePopAllAsync();
                        });
                });
            });

            ContactDriverCommand = new DelegateCommand<string>(async phoneNumber =>
            {
                try
                {
                    // The dialer throws for a null or empty number or on a device without one; the
                    // catch shows that message instead of failing the command.
                    Xamarin.Essentials.PhoneDialer.Open(phoneNumber);
                }
                catch (Exception exception)
                {
                    await DialogPopup.ShowError("Error", exception.Message);
                }
            });

            ChatCommand = new DelegateCommand<long?>(bookingId =>
            {
                // Without a booking id no chat is opened.
                if (bookingId.HasValue)
                {
                    Model.ShowChatOnMainThread(bookingId.Value);
                }
            });

            // The state's own menu button is hidden, so this command hands off to the page model's
            // menu command.
            MenuCommand = new DelegateCommand(() => Model.OpenMenuCommand.Execute());

            // The views bind these through the state, so the page model's changes are passed on.
            ForwardModelChanges(
                nameof(MainPageViewModel.AssignedBookingData),
                nameof(MainPageViewModel.AssignedBookingCategoryImage),
                nameof(MainPageViewModel.MessageIcon),
                nameof(MainPageViewModel.MessageColor));

            // The views are made once here; OnEnter and OnExit call ShowViews with true and false
            // to show and hide them.
            AddView(new DriverFoundHeaderView(), Model.Page.AddHeader);
            AddView(new DriverFoundFooterView(), Model.Page.AddFooter);
            AddView(new DriverFoundOverlayView(), Model.Page.AddOverlay);
        }
    }
}
