/*
 * Runs the main page's idle state, with a full-height map, the menu, a where-to entry, quick links
 * and refreshed driver pins. Each entry resets the booking request to book-now and publishes that
 * book-later is available, while exit stops the driver refresh and hides the entry controls. The
 * single instance is created by Initialize. Quick-link height is set only on the first layout
 * pass.
 */
using System.Threading.Tasks;
using LorneTix.Passenger.Events;
using Prism.Navigation;
using Xamarin.Forms;

namespace LorneTix.Passenger.ViewModels
{
    public sealed class InitialMainPageState : MainPageStateBase
    {
        private bool _firstTimeInitialized;

        public static InitialMainPageState Instance { get; private set; }

        public override bool IsNavBarVisible => false;

        public override string NavBarTitle => string.Empty;

        public override GridLength MapHeight => new GridLength(1, GridUnitType.Star);

        public override bool IsMenuButtonVisible => true;

        public override bool IsRecenterButtonVisible => false;

        public override bool IsChooseVehicleCtrlVisible => false;

        public override bool OnBackButtonPressed() => true;

        public override void OnLayoutChanged(LayoutContext ctx)
        {
            base.OnLayoutChanged(ctx);

            // The flag is never reset, so later layout changes keep whatever quick-link height was
            // set on the first pass.
            if (_firstTimeInitialized)
            {
                return;
            }

            Model.SetQuickLinksHeight(true);

            _firstTimeInitialized = true;
        }

        public override async Task OnEnter(INavigationParameters parameters)
        {
            // The base entry runs first, and the state's own visibility settings are then applied
            // over it.
            await base.OnEnter(parameters);

            Model.IsObnozaFoodVisible = true;
            Model.IsFoodHistoryVisible = false;

            Model.KeyboardHelper.HideKeyboard();
            Model.IsToggleMapTypeButtonVisible = true;
            Model.IsMarkerVisible = false;
            Model.IsWhereToVisible = true;
            Model.ShowQuickLinks = true;
            Model.IsPredictionsVisible = false;

            Model.ShowDriverPins();
            Model.StartDriversRefresh(null, null);

            // Cleared on every entry, so returning here after a search or cancellation starts a
            // fresh request.
            Model.BookingRequest.Reset();
            Model.BookMode = BookMode.BookNow;
            // Publishes true, the opposite of the driver-search state, which publishes false on
            // entry.
            Model.EventAggregator.GetEvent<BookLaterAvailabilityEvent>().Publish(true);
        }

        public override Task OnExit(INavigationParameters parameters)
        {
            Model.StopDriversRefresh();
            Model.ShowQuickLinks = false;
            Model.IsWhereToVisible = false;

            return base.OnExit(parameters);
        }

        public static void Initialize(MainPageViewModel model)
        {
            Instance = new InitialMainPageState(model);
        }

        private InitialMainPageState(MainPageViewModel model) : base(model)
        {
        }
    }
}
