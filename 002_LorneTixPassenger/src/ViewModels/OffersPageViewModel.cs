/*
 * Drives a three-tab offers screen: offers available near a location, upcoming orders and past
 * orders. On a forward navigation, OnNavigatedTo reads the optional Location and useMode
 * parameters, logs a content view, starts all three loads on the UI thread and picks the tab from
 * useMode. Each load raises its own refresh flag, which disables the matching commands through
 * ObservesProperty, and replaces its bound collection with the results or with a single
 * placeholder item, showing a popup on failure. Tapping an offer resolves a location if none is
 * set and opens the details page; tapping an order rebuilds an OfferModel and opens the order
 * summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using LorneTix.Passenger.Views.Popups;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using FFImageLoading.Svg.Forms;
using MvvmHelpers;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;

using LatLng = Rensaria.Services.Abstractions.Models.LatLng;
using Location = Xamarin.Essentials.Location;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace LorneTix.Passenger.ViewModels
{
    public class OffersPageViewModel : ViewModelBase
    {
        private readonly IFacebookEventService _facebookEventService;
        private readonly IOfferService _offerService;
        private bool _isRefreshing;
        private bool _hasPastOrders;
        private List<OfferOrderViewModel> pastOrders;
        /// <summary>
        /// One instance is reused for every offer tap: each tap overwrites Offer and
        /// DeliveryLocation and passes this same object to the details page.
        /// </summary>
        private OfferModel offerModel;
        private OfferOrderViewModel pastOffer;
        private bool _isRefreshingPast;
        private bool _isRefreshingUpcoming;
        /// <summary>
        /// Maps an offer id to its items and is filled by both order loads. The first list stored
        /// for an id is kept, and PastOrdersAsync clears the whole map before refilling it.
        /// </summary>
        private Dictionary<long, List<OfferItemViewModel>> offerItems;
        private bool _offersVisible;
        private int _selectedTabIndex;
        /// <summary>
        /// Keeps the last useMode received, because OnNavigatedTo only overwrites it when the key
        /// is present. "history" selects tab 2 and "upcoming" selects tab 1.
        /// </summary>
        private string _useMode { get; set; }

        /// <summary>
        /// True while RefreshOffersAsync or an offer tap is running; while it is set,
        /// RefreshOffersCommand and OfferTappedCommand cannot execute.
        /// </summary>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        /// <summary>
        /// Gates PastOrdersCommand and PastOfferTappedCommand while PastOrdersAsync runs.
        /// </summary>
        public bool IsRefreshingPast
        {
            get => _isRefreshingPast;
            set => SetProperty(ref _isRefreshingPast, value);
        }
        
        /// <summary>
        /// Gates UpcomingOrdersCommand and UpcomingOfferTappedCommand while UpcomingOrdersAsync
        /// runs.
        /// </summary>
        public bool IsRefreshingUpcoming
        {
            get => _isRefreshingUpcoming;
            set => SetProperty(ref _isRefreshingUpcoming, value);
        }

        public bool HasPastOrders
        {
            get => _hasPastOrders;
            set => SetProperty(ref _hasPastOrders, value);
        }

        public DelegateCommand GoBackCommand { get; }
        public DelegateCommand RefreshOffersCommand { get; }
        public DelegateCommand<OfferViewModel> OfferTappedCommand { get; }
        public DelegateCommand UpcomingOrdersCommand { get; }
        public DelegateCommand<OfferOrderViewModel> UpcomingOfferTappedCommand { get; }
        public DelegateCommand PastOrdersCommand { get; }
        public DelegateCommand<OfferOrderViewModel> PastOfferTappedCommand { get; }
        public ObservableRangeCollection<OfferViewModel> Offers { get; }
        public ObservableRangeCollection<OfferOrderViewModel> PastOffers { get; }
        public ObservableRangeCollection<OfferOrderViewModel> UpcomingOffers { get; }
        /// <summary>
        /// Comes from the "Location" navigation parameter or is built from the device position on
        /// the first offer tap, and is then reused. RefreshOffersAsync reads its Geography but does
        /// not store its own fallback position here.
        /// </summary>
        public TorrizoLocationViewModel Location { get; set; }

        /// <summary>
        /// OnNavigatedTo sets 1 for useMode "upcoming" and 2 for "history"; otherwise the index
        /// keeps its previous value, which is 0 after construction.
        /// </summary>
        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set => SetProperty(ref _selectedTabIndex, value);
        }

        public OffersPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ISettingsService settingsService,
            IFacebookEventService facebookEventService,
            IOfferService offerService)
            : base(navigationService, pageDialogService, settingsService)
        {
            _facebookEventService = facebookEventService;
            _offerService = offerService;
            offerModel = new OfferModel();
            pastOffer = new OfferOrderViewModel();

            Offers = new ObservableRangeCollection<OfferViewModel>();
            PastOffers = new ObservableRangeCollection<OfferOrderViewModel>();
            UpcomingOffers = new ObservableRangeCollection<OfferOrderViewModel>();

            // Returns to the root page and hands it the drop-off state together with an empty
            // parameter set under fixed keys.
            GoBackCommand = new DelegateCommand(async () => await NavigationService.GoBackToRootAsync(new NavigationParameters
                {
                    {"IMainPageState", OrderDropOffPageState.Instance},
                    {"NavigationParameters", new NavigationParameters()},
                }));

            // ObservesProperty re-queries CanExecute whenever IsRefreshing changes, so a refresh
            // cannot start while another refresh or an offer tap is in progress.
            RefreshOffersCommand = new DelegateCommand(async () => await RefreshOffersAsync(), () => !IsRefreshing)
                .ObservesProperty(() => IsRefreshing);

            OfferTappedCommand = new DelegateCommand<OfferViewModel>(async (value) =>
                {
                    // Taps on the Empty or Error placeholder rows do nothing.
                    if (value == OfferViewModelEx.Empty || value == OfferViewModelEx.Error)
                    {
                        return;
                    }

                    try
                    {
                        // The flag is raised before the null check, so the finally block still
                        // clears it when the method returns early.
                        IsRefreshing = true;
                        if (value == null)
                        {
                            return;
                        }

                        // With no location set, the last known position is reverse-geocoded and
                        // the result is stored, so later taps skip this step. For example,
                        // Thoroughfare "Main St", SubThoroughfare "12", Locality "Springfield" and
                        // CountryName "Land" give "Main St 12, Springfield, Land". With no
                        // placemark, every part is null and the address becomes ", , ".
                        if (Location == null)
                        {
                            var lastKnownLocation = await GeolocationServiceHelper.GetSafeLastKnownLocationAsync();
                            if (lastKnownLocation == null)
                            {
                                // This exception is caught below, and its message appears in the
                                // error popup.
                                throw new Exception("An error has occured while querying for your location.");
                            }
                            
                            var place = (await Geocoding.GetPlacemarksAsync(lastKnownLocation)).FirstOrDefault();
                            var displayAddress = place?.Thoroughfare
                                + (place?.SubThoroughfare != null
                                    ? $" {place.SubThoroughfare}"
                                    : "")
                                + $", {place?.Locality}, {place?.CountryName}";

                            Location = new TorrizoLocationViewModel
                            {
                                Address = displayAddress,
                                Geography = new LatLng
                                {
                                    Lat = lastKnownLocation.Latitude,
                                    Lng = lastKnownLocation.Longitude
                                }
                            };
                        }

                        // The details page receives the shared offerModel instance, now carrying
                        // the tapped offer and the current location.
                        offerModel.Offer = value;
                        offerModel.DeliveryLocation = Location;

                        await NavigationService.NavigateToViewModelAsync<OfferDetailsPageViewModel>(
                            new NavigationParameters
                            {
                                {
                                    "OfferModel", offerModel
                                }
                            });
                    }
                    catch (Exception ex)
                    {
                        // Any failure, including geocoding, is shown as a popup, and the finally
                        // block re-enables the commands.
                        await DialogPopup.ShowError("Error", ex.Message, "Ok");
                    }
                    finally
                    {
                        IsRefreshing = false;
                    }
                },
                _ => !IsRefreshing)
                .ObservesProperty(() => IsRefreshing);

            UpcomingOrdersCommand = new DelegateCommand(async () => await UpcomingOrdersAsync(),
                    () => !IsRefreshingUpcoming)
                .ObservesProperty(() => IsRefreshingUpcoming);

            // Each order detail becomes an OrderDetail whose OfferItemId is the detail's Id. The
            // delivery location carries only the address, without coordinates. The navigation call
            // is not awaited.
            UpcomingOfferTappedCommand = new DelegateCommand<OfferOrderViewModel>(value =>
                {
                    if (value == OfferOrderViewModelEx.Empty || value == OfferOrderViewModelEx.Error)
                    {
                        return;
                    }

                    
                    var orderDetails = value.OfferOrderDetails.Select(x => new OrderDetail
                    {
                        Quantity = x.Quantity,
                        OfferItemId = x.Id,
                    }).ToList();
                    
                    var dataToSend = new OfferModel
                    {
                        Offer = value.Offer,
                        DeliveryLocation = new TorrizoLocationViewModel
                        {
                            Address = value.Address,
                        }
                    };
                    
                    dataToSend.OrderDetails.AddRange(orderDetails);

                    // The summary page receives useMode "upcoming" together with the order's
                    // delivery price, status and card id.
                    NavigationService.NavigateToViewModelAsync<OrderSummaryViewModel>(new NavigationParameters
                    {
                        { "OfferModel", dataToSend },
                        {"useMode", "upcoming"},
                        {"deliveryPrice", value.DeliveryPrice},
                        {"orderStatus" , value.OrderStatus},
                        {"stripeCardId" , value.StripeCardId},
                    });
                },
                _ => !IsRefreshingUpcoming)
                .ObservesProperty(() => IsRefreshingUpcoming);
            
            PastOrdersCommand = new DelegateCommand(async () => await PastOrdersAsync(),
                    () => !IsRefreshingPast)
                .ObservesProperty(() => IsRefreshingPast);

            // Works the same as the upcoming tap, but it is gated by IsRefreshingPast and passes
            // useMode "past".
            PastOfferTappedCommand = new DelegateCommand<OfferOrderViewModel>(value =>
                {
                    if (value == OfferOrderViewModelEx.Empty || value == OfferOrderViewModelEx.Error)
                    {
                        return;
                    }
                    
                    var orderDetails = value.OfferOrderDetails.Select(x => new OrderDetail
                    {
                        Quantity = x.Quantity,
                        OfferItemId = x.Id,
                    }).ToList();
                    
                    var dataToSend = new OfferModel
                    {
                        Offer = value.Offer,
                        DeliveryLocation = new TorrizoLocationViewModel
                        {
                            Address = value.Address,
                        }
                    };
                    
                    dataToSend.OrderDetails.AddRange(orderDetails);

                    NavigationService.NavigateToViewModelAsync<OrderSummaryViewModel>(new NavigationParameters
                    {
                        { "OfferModel", dataToSend },
                        {"useMode", "past"},
                        {"deliveryPrice", value.DeliveryPrice},
                        {"orderStatus" , value.OrderStatus},
                        {"stripeCardId" , value.StripeCardId},
                    });
                },
                _ => !IsRefreshingPast)
                .ObservesProperty(() => IsRefreshingPast);
            
            offerItems = new Dictionary<long, List<OfferItemViewModel>>();
            SelectedTabIndex = 0;
        }

        /// <summary>
        /// An empty service result shows the Empty placeholder. A non-empty result is filtered by
        /// category, so if no order matches, the list becomes empty with no placeholder.
        /// </summary>
        private async Task UpcomingOrdersAsync()
        {
            try
            {
                IsRefreshingUpcoming = true;
                var serviceResult = await _offerService.GetUpcomingOrders();

                // An empty service result shows the single Empty placeholder. A non-empty result
                // is filtered to "Aegean food", so if nothing matches the list ends up truly
                // empty, with no placeholder. An order whose Offer is null is left out.
                UpcomingOffers.ReplaceRange(
                    serviceResult.Count > 0
                        ? serviceResult.Where(r => r.Offer?.OfferCategory?.Display == "Aegean food")
                        : new[] { OfferOrderViewModelEx.Empty }
                );
                
                // Offer ids are taken from the orders now displayed. Orders with a null Offer are
                // skipped, and each id appears once.
                var allOfferIds = UpcomingOffers
                    .Where(x => x.Offer != null)
                    .Select(x => x.Offer.Id)
                    .Distinct();
                
                foreach (var id in allOfferIds)
                {
                    // The items are fetched for every id, but they are stored only if the id is
                    // not already in the map, so an existing entry is never replaced.
                    var items = await _offerService
                    .GetOfferItemsOfOffer(id);
                    
                    if (!offerItems.ContainsKey(id))
                    {
                        offerItems.Add(id, items);
                    }
                }
            }
            catch (NavigationException ex)
            {
                // On failure the upcoming list shows the Empty placeholder, whereas the past and
                // offer lists show Error.
                UpcomingOffers.ReplaceRange(new[] { OfferOrderViewModelEx.Empty });
                await DialogPopup.ShowError(ex.Message, ex.InnerException?.Message, "Ok");
            }
            catch (Exception ex)
            {
                UpcomingOffers.ReplaceRange(new[] { OfferOrderViewModelEx.Empty });
                await DialogPopup.ShowError("Error", ex.Message, "Ok");
            }
            finally
            {
                IsRefreshingUpcoming = false;
            }
        }
        
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // A "Location" parameter replaces any location set earlier, including one resolved by
            // an offer tap.
            if (parameters.ContainsKey("Location"))
            {
                Location = parameters.GetValue<TorrizoLocationViewModel>("Location");
            }

            if (parameters.ContainsKey("useMode"))
            {
                _useMode = parameters.GetValue<string>("useMode");
            }
            
            // When the user comes back to this page, the lists and the tab stay as they were; only
            // Location and _useMode may have changed above.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                return;
            }

            _facebookEventService.LogContentView("ct_aegean_food", "cid_aegean_food_offers");

            // The three loads are posted to the UI thread and not awaited, so the tab selection
            // below happens before any data arrives, and the bound collections and refresh flags
            // are updated on the UI thread.
            Device.BeginInvokeOnMainThread(async () => await Task.WhenAll(RefreshOffersAsync(), PastOrdersAsync(), UpcomingOrdersAsync()));

            // This runs before any of the loads has finished, because the loads were only posted
            // to the UI thread.
            if (_useMode == "history")
            {
                SelectedTabIndex = 2;
            }
            
            if (_useMode == "upcoming")
            {
                SelectedTabIndex = 1;
            }
        }

        /// <summary>
        /// Stores the unfiltered result in pastOrders but displays only the orders in the "Aegean
        /// food" category. An empty result shows the Empty placeholder, and a non-empty result with
        /// no match leaves the list empty.
        /// </summary>
        private async Task PastOrdersAsync()
        {
            try
            {
                IsRefreshingPast = true;
                var serviceResult = await _offerService.GetPastOrders();

                pastOrders = serviceResult;

                PastOffers.ReplaceRange(
                    pastOrders.Count > 0
                        ? pastOrders.Where(r => r.Offer?.OfferCategory?.Display == "Aegean food")
                        : new[] { OfferOrderViewModelEx.Empty }
                );

                // Ids come from the unfiltered pastOrders, so items are also fetched for past
                // orders that the filter hides. ToList takes the ids once, before the awaits in
                // the loop.
                var allOfferIds = pastOrders
                    .Where(x => x.Offer != null)
                    .Select(x => x.Offer.Id)
                    .Distinct()
                    .ToList();

                // Clearing the map here also drops any entries that UpcomingOrdersAsync added
                // before this point.
                offerItems.Clear();

                foreach (var id in allOfferIds)
                {
                    var items = await _offerService
                        .GetOfferItemsOfOffer(id);
                    
                    if (!offerItems.ContainsKey(id))
                    {
                        offerItems.Add(id, items);
                    }
                }
            }
            catch (NavigationException ex)
            {
                // Either kind of failure leaves a single Error placeholder in the past list.
                PastOffers.ReplaceRange(new[] { OfferOrderViewModelEx.Error });
                await DialogPopup.ShowError(ex.Message, ex.InnerException?.Message, "Ok");
            }
            catch (Exception ex)
            {
                PastOffers.ReplaceRange(new[] { OfferOrderViewModelEx.Error });
                await DialogPopup.ShowError("Error", ex.Message, "Ok");
            }
            finally
            {
                IsRefreshingPast = false;
            }
        }
        
        /// <summary>
        /// Requests the valid "Aegean food" offers near Location, or near the device's last known
        /// position when Location has no coordinates. A non-empty result is shown as it is, an
        /// empty one as the Empty placeholder and a failure as the Error placeholder.
        /// </summary>
        private async Task RefreshOffersAsync()
        {
            try
            {
                IsRefreshing = true;
                
                var requestModel = new GetAllValidOffersBindingModel
                {
                    CategoryName = "Aegean food",
                    LatLng = Location?.Geography,
                };

                // This fallback position is used only for this request and is not written back to
                // Location.
                if (requestModel.LatLng == null)
                {
                    var lastKnownLocation = await GeolocationServiceHelper.GetSafeLastKnownLocationAsync();
                    if (lastKnownLocation == null)
                    {
                        throw new Exception("An error has occured while querying for your location.");
                    }
                    
                    requestModel.LatLng = new LatLng
                    {
                        Lat = lastKnownLocation.Latitude,
                        Lng = lastKnownLocation.Longitude
                    };
                }

                var serviceResult = await _offerService.GetAllValidOffers(requestModel);
                
                // Unlike the order lists, the offers are not filtered by category here, because
                // the category is already part of the request.
                Offers.ReplaceRange(
                    serviceResult.Count > 0
                        ? serviceResult
                        : new[] { OfferViewModelEx.Empty });
            }
            catch (NavigationException ex)
            {
                Offers.ReplaceRange(new[] { OfferViewModelEx.Error });
                await DialogPopup.ShowError(ex.Message, ex.InnerException?.Message, "Ok");
            }
            catch (Exception ex)
            {
                Offers.ReplaceRange(new[] { OfferViewModelEx.Error });
                await DialogPopup.ShowError("Error", ex.Message, "Ok");
            }
            finally
            {
                IsRefreshing = false;
            }
        }
    }
}
