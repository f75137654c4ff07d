/*
 * Sets up the map page for choosing where a food order is delivered. Entering the state switches
 * the page model to food booking, hides the idle map controls except food history and the map type
 * toggle, and resets the footer to its two buttons. IsSearchLocationInputVisible and the private
 * expanded flag drive four layout heights, which are always raised together. Quick link lists,
 * prediction flags and the tab index come from the page model, and its changes are forwarded. Both
 * the current location button and a tapped row end in NavigateToOffersAsync, which passes the
 * chosen location to the offers page.
 */
using System.Threading.Tasks;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.Views;
using MvvmHelpers;
using Prism.Commands;
using Prism.Navigation;
using Rensaria.Services.Abstractions.Models;
using Xamarin.Forms;

namespace LorneTix.Passenger.ViewModels
{
    /// <summary>
    /// Map page state where the delivery place of a food order is chosen: the current location,
    /// or a place found by search or in the quick links. The choice opens the offers for it. One
    /// shared instance per page model, created by Initialize.
    /// </summary>
    public sealed class OrderDropOffPageState : MainPageStateBase
    {
        /// <summary>
        /// Footer height while the two buttons show and the search box is closed.
        /// </summary>
        private const double ButtonsHeight = 81d;
        /// <summary>
        /// Space under the search box, added to the footer height while searching.
        /// </summary>
        private const double EntryMargin = 22d;

        /// <summary>
        /// Bound to the search box; HideQuickLinks clears it each time the search closes.
        /// </summary>
        private string _orderDropOffAddress;
        private bool _isSearchLocationInputVisible;
        /// <summary>
        /// Has no property of its own, so the code that changes it raises the heights itself.
        /// </summary>
        private bool _isQuickLinksExpanded;

        public static OrderDropOffPageState Instance { get; private set; }

        public override string NavBarTitle => string.Empty;

        public override string NavBarImage => "af_menu_logo.png";

        public override GridLength MapHeight => new GridLength(1, GridUnitType.Star);

        public override bool IsMenuButtonVisible => false;

        public override bool IsRecenterButtonVisible => false;

        public override bool IsChooseVehicleCtrlVisible => false;

        /// <summary>
        /// The search text; typing searches once it pauses.
        /// </summary>
        public string OrderDropOffAddress
        {
            get => _orderDropOffAddress;
            set => SetProperty(ref _orderDropOffAddress, value);
        }

        /// <summary>
        /// False shows the two buttons; true shows the search box over the quick links.
        /// </summary>
        public bool IsSearchLocationInputVisible
        {
            get => _isSearchLocationInputVisible;
            // The callback runs only when the value actually changes, so every height that depends
            // on search visibility re-evaluates.
            set => SetProperty(ref _isSearchLocationInputVisible, value, RaiseHeightsChanged);
        }

        /// <summary>
        /// Half of this, 23, is the offset the white box uses so it starts at the middle of the
        /// search box.
        /// </summary>
        public double FramedEntryHeight => 46d;

        /// <summary>
        /// Height of the quick links: half the map while searching, none otherwise.
        /// </summary>
        public double ChooseLocationsViewHeight => !IsSearchLocationInputVisible ? 0d : (_isQuickLinksExpanded ? 300d : 160d);

        /// <summary>
        /// Height of the whole footer, which the white box behind it fills from half the search
        /// box down.
        /// </summary>
        public double WhereToCtrlHeight => !IsSearchLocationInputVisible ? ButtonsHeight : FramedEntryHeight + EntryMargin + ChooseLocationsViewHeight;

        /// <summary>
        /// For example, with collapsed quick links the footer is 46 + 22 + 160 = 228, so the box is
        /// 228 - 23 = 205.
        /// </summary>
        public double BoxViewHeight => !IsSearchLocationInputVisible ? 0d : WhereToCtrlHeight - FramedEntryHeight / 2d;

        /// <summary>
        /// Pushes the white box down by half the search box (23) while searching, so its top meets
        /// the box's middle.
        /// </summary>
        public Thickness BoxViewMargin => new Thickness(0d, !IsSearchLocationInputVisible ? 0d : FramedEntryHeight / 2d, 0d, 0d);

        /// <summary>
        /// These lists are the page model's own collections, so the state and the page model share
        /// the same items.
        /// </summary>
        public ObservableRangeCollection<AddressLink> Predictions => Model.Predictions;

        public ObservableRangeCollection<AddressLink> RecentLocations => Model.RecentLocations;

        public ObservableRangeCollection<AddressLink> FavoriteLocations => Model.FavoriteLocations;

        public ObservableRangeCollection<AddressLink> PointsOfInterest => Model.PointsOfInterest;

        public bool IsPredictionsBusy => Model.IsPredictionsBusy;

        public bool IsPredictionsVisible => Model.IsPredictionsVisible;

        /// <summary>
        /// Reads and writes the page model's value; its change notices reach this state through
        /// ForwardModelChanges.
        /// </summary>
        public int SelectedTabIndex
        {
            get => Model.SelectedTabIndex;
            set => Model.SelectedTabIndex = value;
        }

        /// <summary>
        /// Reuses the page model's command, so favourites toggle the same way here as elsewhere on
        /// the page.
        /// </summary>
        public DelegateCommand<AddressLink> ToggleFavoriteAddressCommand => Model.ToggleFavoriteAddressCommand;

        public DelegateCommand<AddressLink> LocationTappedCommand { get; }

        public DelegateCommand QuickLinksTappedCommand { get; }

        public DelegateCommand ShowSearchLocationInputCommand { get; }

        public DelegateCommand GoWithCurrentLocationCommand { get; }

        public DelegateCommand OnEntryFocusedCommand { get; }

        public DelegateCommand OnEntryUnfocusedCommand { get; }

        public override bool OnBackButtonPressed() => GoBack();

        public override async Task OnEnter(INavigationParameters parameters)
        {
            await base.OnEnter(parameters);

            // The food history and the map type toggle stay; the other idle controls are hidden.
            HideIdleMapControls(showFoodHistory: true, showMapTypeToggle: true);
            Model.ShowQuickLinks = false;
            // Tells the page model that the booking in progress is a food order.
            Model.BookMode = BookMode.AegeanFood;

            // Each entry starts with the buttons and an empty search, whatever state the footer
            // was left in.
            HideQuickLinks();

            ShowViews(true);
        }

        public override Task OnExit(INavigationParameters parameters)
        {
            // Entering shows the food history, so leaving hides it again.
            Model.IsFoodHistoryVisible = false;
            Model.KeyboardHelper.HideKeyboard();

            ShowViews(false);

            return base.OnExit(parameters);
        }

        /// <summary>
        /// Closes the search and its quick links and shows the two buttons again.
        /// </summary>
        public void HideQuickLinks()
        {
            Model.KeyboardHelper.HideKeyboard();
            Model.IsPredictionsVisible = false;
            // The flag is reset before visibility changes, so the heights raised by that setter
            // already use the collapsed value.
            _isQuickLinksExpanded = false;
            IsSearchLocationInputVisible = false;
            // Search visibility is already false here, so clearing the text does not meet the
            // typed-search condition set in the constructor.
            SetSearchText(() => OrderDropOffAddress = null);
        }

        public static void Initialize(MainPageViewModel model)
        {
            Instance = new OrderDropOffPageState(model);
        }

        private OrderDropOffPageState(MainPageViewModel model) : base(model)
        {
            LocationTappedCommand = new DelegateCommand<AddressLink>(async x => await SafeExecuteAsync(async () => await LocationTappedAsync(x)));

            // ExpandQuickLinks does nothing while the buttons show, so this works only inside the
            // search.
            QuickLinksTappedCommand = new DelegateCommand(() => ExpandQuickLinks(true));

            ShowSearchLocationInputCommand = new DelegateCommand(() =>
            {
                // Any predictions left from an earlier search are hidden when the search box
                // opens.
                Model.IsPredictionsVisible = false;
                IsSearchLocationInputVisible = true;
            });

            // The same location fills the address and is sent to the offers page.
            GoWithCurrentLocationCommand = new DelegateCommand(async () => await SafeExecuteAsync(async () =>
            {
                var location = await Model.GetCurrentLocationAsync();
                await FillAddressAsync(location);
                await NavigateToOffersAsync(location);
            }));

            // Focus grows the quick links from 160 to 300, so the footer goes from 228 to 368.
            OnEntryFocusedCommand = new DelegateCommand(() => ExpandQuickLinks(true));

            OnEntryUnfocusedCommand = new DelegateCommand(() => ExpandQuickLinks(false));

            // Back first closes an open search; only a second back leaves for the initial state.
            GoBackCommand = new DelegateCommand(async () =>
            {
                if (IsSearchLocationInputVisible)
                {
                    HideQuickLinks();
                    return;
                }

                await Model.GoBackToState(InitialMainPageState.Instance);
            });

            // Cancel goes to the initial state as a forward state change, not as a step back.
            CancelCommand = new DelegateCommand(async () => await Model.GoToState(InitialMainPageState.Instance));

            // The quick links in the footer bind the page model's lists through this state.
            ForwardModelChanges(
                nameof(MainPageViewModel.IsPredictionsBusy),
                nameof(MainPageViewModel.IsPredictionsVisible),
                nameof(MainPageViewModel.SelectedTabIndex));

            // Searching is tied to changes of the search text and runs only while the box is
            // shown; the getter gives the query.
            SearchWhenTyped(name => name == nameof(OrderDropOffAddress) && IsSearchLocationInputVisible, () => OrderDropOffAddress);

            // The header and footer views are created once, with the state, and added to the page.
            AddView(new OrderDropOffHeaderView(), Model.Page.AddHeader);
            AddView(new OrderDropOffFooterView(), Model.Page.AddFooter);
        }

        private void ExpandQuickLinks(bool expanded)
        {
            // The second test stops the heights from being raised when nothing changed.
            if (!IsSearchLocationInputVisible || _isQuickLinksExpanded == expanded)
            {
                return;
            }

            _isQuickLinksExpanded = expanded;
            RaiseHeightsChanged();
        }

        /// <summary>
        /// All four values come from search visibility and the expanded flag, so any change to
        /// either must raise them together.
        /// </summary>
        private void RaiseHeightsChanged()
        {
            RaisePropertyChanged(nameof(ChooseLocationsViewHeight));
            RaisePropertyChanged(nameof(WhereToCtrlHeight));
            RaisePropertyChanged(nameof(BoxViewHeight));
            RaisePropertyChanged(nameof(BoxViewMargin));
        }

        /// <summary>
        /// Resolves the tapped row, through place details when it has a place id, and opens the
        /// offers for it.
        /// </summary>
        private async Task LocationTappedAsync(AddressLink addressLink)
        {
            var location = await ResolveLocationAsync(addressLink);

            // A row that cannot be resolved leaves the page where it is.
            if (location != null)
            {
                await NavigateToOffersAsync(location);
            }
        }

        private Task NavigateToOffersAsync(TorrizoLocationViewModel location)
        {
            // The offers page takes the location under "Location" and opens in its "offers" mode.
            return Model.NavigationService.NavigateToViewModelAsync<OffersPageViewModel>(new NavigationParameters
            {
                { "Location", location },
                { "useMode", "offers" }
            });
        }
    }
}
