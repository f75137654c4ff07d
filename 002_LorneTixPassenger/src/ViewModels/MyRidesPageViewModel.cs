/*
 * Shows a passenger's rides in two lists: completed rides loaded page by page through an
 * infinite-scroll collection, and upcoming rides fetched as one batch of up to 10. Each navigation
 * to the page subscribes to a refresh event, and navigating away disposes it; both lists reload
 * unless the navigation mode is Back. Completed rides need the cached payment methods in
 * _paymentMethods to label their payment, so that list is filled before any page is mapped.
 * Upcoming rides can be cancelled through a confirmation popup after a fee lookup, or have their
 * notes edited. Every ride gets a map image that is loaded lazily and cached on disk under a key
 * built from id, size and list.
 */
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Exceptions;
using Rensaria.Services.Internals;
using LorneTix.Passenger.Behaviors.InfiniteScroll;
using LorneTix.Passenger.Events;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using LorneTix.Passenger.Views.Popups;
using FFImageLoading;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using PaymentMethodViewModel = LorneTix.Passenger.Models.PaymentMethodViewModel;

namespace LorneTix.Passenger.ViewModels
{
    public class MyRidesPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Two separate flags: this one covers reloading the whole upcoming list, while
        /// _upcomingRideIsBusy covers the cancel flow for a single upcoming ride.
        /// </summary>
        private bool _isUpcomingRidesBusy;
        private bool _upcomingRideIsBusy;

        /// <summary>
        /// Read when each ride is mapped, both for the image request size and the cache key. The
        /// default Size of 0 by 0 gives keys such as "Id-42-0x0-final.png", so a new size only
        /// affects rides mapped afterwards.
        /// </summary>
        private Size _tripImageSize;
        private bool _isCompletedRidesBusy;
        /// <summary>
        /// Read by the collection's OnCanLoadMore. It is set to true by a refresh and recomputed
        /// after every page that loads successfully.
        /// </summary>
        private bool _completedRidesCanLoadMore;
        /// <summary>
        /// With 23 completed rides, pages return 10, 10 and 3 items, and the short third page stops
        /// further loading. With exactly 20 rides, a third request returns 0 items and stops it.
        /// </summary>
        private int _completedRidesPageSize = 10;
        private IDisposable _refreshSubscription;
        private readonly IHelperService _helperService;
        private readonly IClientService _clientService;
        private readonly IEventAggregator _eventAggregator;
        private readonly PassengerService _passengerService;
        /// <summary>
        /// Payment methods are fetched once per refresh and used only to label completed rides.
        /// They are cleared by RefreshCompletedRidesAsync and refilled by the first page load.
        /// </summary>
        private readonly List<PaymentMethodViewModel> _paymentMethods = new List<PaymentMethodViewModel>();

        public Size TripImageSize
        {
            get => _tripImageSize;
            set => SetProperty(ref _tripImageSize, value);
        }

        public bool IsCompletedRidesBusy
        {
            get => _isCompletedRidesBusy;
            set
            {
                // HasCompletedRides depends on this flag, so it is raised again whenever the flag
                // changes.
                SetProperty(ref _isCompletedRidesBusy, value, () => {
                    RaisePropertyChanged(nameof(HasCompletedRides));
                });
            }
        }

        /// <summary>
        /// Stays true while a load runs even if the list is empty, so an empty result is reported
        /// only after loading finishes.
        /// </summary>
        public bool HasCompletedRides => IsCompletedRidesBusy || CompletedRides.Count != 0;

        public bool IsUpcomingRidesBusy
        {
            get => _isUpcomingRidesBusy;
            set => SetProperty(ref _isUpcomingRidesBusy, value, () => {
                RaisePropertyChanged(nameof(HasUpcomingRides));
            });
        }

        public bool HasUpcomingRides => IsUpcomingRidesBusy || UpcomingRides.Count != 0;

        /// <summary>
        /// Completed rides also show their id and status in development environments.
        /// </summary>
        public bool IsDevEnv => SettingsService.IsDevEnv;

        /// <summary>
        /// Stays true from the start of a cancel flow until the popup is accepted, declined or
        /// fails. It disables both the cancel and notes commands for every upcoming ride.
        /// </summary>
        public bool UpcomingRideIsBusy
        {
            get => _upcomingRideIsBusy;
            set => SetProperty(ref _upcomingRideIsBusy, value);
        }

        public DelegateCommand<MyRideModel> CompletedRideTappedCommand { get; }
        public DelegateCommand RefreshCompletedRidesCommand { get; }
        public DelegateCommand RefreshUpcomingRidesCommand { get; }
        public DelegateCommand<MyUpcomingRideModel> ChangeUpcomingTripCommand { get; }
        public DelegateCommand<MyUpcomingRideModel> CancelUpcomingTripCommand { get; }
        public DelegateCommand<MyUpcomingRideModel> ShowNotesCommand { get; }

        public InfiniteScrollCollection<MyRideModel> CompletedRides { get; }
        public MvvmHelpers.ObservableRangeCollection<MyUpcomingRideModel> UpcomingRides { get; } = new MvvmHelpers.ObservableRangeCollection<MyUpcomingRideModel>();


        public MyRidesPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ISettingsService settingsService,
            IEventAggregator eventAggregator,
            PassengerService passengerService,
            IClientService clientService,
            IHelperService helperService)
                : base(navigationService, pageDialogService, settingsService)
        {
            _eventAggregator = eventAggregator;
            _passengerService = passengerService;
            _clientService = clientService;
            _helperService = helperService;

            // OnLoadMore passes the current item count as the skip value, so after 10 rides the
            // next request skips 10. OnAfterLoadMore re-raises HasCompletedRides, because the
            // count change alone does not notify it.
            CompletedRides = new InfiniteScrollCollection<MyRideModel>
            {
                OnLoadMore = () => LoadMoreCompletedRidesAsync(CompletedRides.Count),
                OnError = exception => TrackError(exception.Message, exception),
                OnCanLoadMore = () => _completedRidesCanLoadMore,
                OnAfterLoadMore = () => RaisePropertyChanged(nameof(HasCompletedRides))
            };

            // ObservesProperty makes each command re-evaluate CanExecute whenever the observed
            // flag changes.
            CompletedRideTappedCommand = new DelegateCommand<MyRideModel>(async x => await SafeExecuteAsync(async () => await CompletedRideTappedAsync(x)), x => !IsBusy).ObservesProperty(() => IsBusy);
            RefreshCompletedRidesCommand = new DelegateCommand(async () => await RefreshCompletedRidesAsync(), () => !IsCompletedRidesBusy).ObservesProperty(() => IsCompletedRidesBusy);
            RefreshUpcomingRidesCommand = new DelegateCommand(async () => await RefreshUpcomingRidesAsync(), () => !IsUpcomingRidesBusy).ObservesProperty(() => IsUpcomingRidesBusy);
            ChangeUpcomingTripCommand = new DelegateCommand<MyUpcomingRideModel>( async x => await DialogPopup.ShowError("Ooops!", "Not implemented yet!", "Ok"));
            // Only one cancel flow can run at a time, because the flag it checks covers every
            // upcoming ride.
            CancelUpcomingTripCommand = new DelegateCommand<MyUpcomingRideModel>(async model => await CancelUpcomingTripAsync(model),  model => !UpcomingRideIsBusy).ObservesProperty(() => UpcomingRideIsBusy);
            ShowNotesCommand = new DelegateCommand<MyUpcomingRideModel>(async model => await ShowNotesAsync(model), model => !UpcomingRideIsBusy && !IsBusy).ObservesProperty(() => UpcomingRideIsBusy).ObservesProperty(() => IsBusy);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Subscriptions are recreated on every arrival, Back included, because OnNavigatedFrom
            // disposed them.
            CreateSubscriptions();

            // Returning to this page keeps the lists already loaded instead of fetching them
            // again.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
                return;

            RefreshCompletedRidesCommand.Execute();
            RefreshUpcomingRidesCommand.Execute();

        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            DisposeSubscriptions();
            base.OnNavigatedFrom(parameters);
        }

        private async Task RefreshCompletedRidesAsync()
        {
            // Clearing the cache forces LoadMoreCompletedRidesAsync to fetch payment methods again
            // before mapping the first page.
            _paymentMethods.Clear();
            CompletedRides.Clear();
            // The flag must be true before LoadMoreAsync, otherwise a list that ended earlier
            // would refuse to load its first page.
            _completedRidesCanLoadMore = true;
            await CompletedRides.LoadMoreAsync();
        }

        private Task CompletedRideTappedAsync(MyRideModel model)
        {
            return NavigationService.SafeNavigateAsync(NavigationHelper.PageOfViewModel<ReceiptPageViewModel>(), new NavigationParameters { { nameof(MyRideModel), model } });
        }

        /// <summary>
        /// Errors are tracked and an empty sequence is returned instead of an exception. The busy
        /// flag is cleared in every case.
        /// </summary>
        private async Task<IEnumerable<MyRideModel>> LoadMoreCompletedRidesAsync(int skip)
        {
            try
            {
                IsCompletedRidesBusy = true;

                // MapPaymentMethod reads this list, so it has to be filled before the Select(Map)
                // below runs.
                if (_paymentMethods.Count == 0)
                    _paymentMethods.AddRange((await _passengerService.GetPaymentMethods()).Items);

                var items = (await _passengerService.GetTorrizoBookingHistory(skip, _completedRidesPageSize)).Select(Map).ToList();
                // A full page of 10 means more rides may exist; any shorter page ends the
                // scrolling.
                _completedRidesCanLoadMore = items.Count == _completedRidesPageSize;
                return items;
            }
            catch (Exception exception)
            {
                TrackError(exception.Message, exception);
            }
            finally
            {
                IsCompletedRidesBusy = false;

            }

            return Enumerable.Empty<MyRideModel>();
        }

        private async Task RefreshUpcomingRidesAsync()
        {
            try
            {
                IsUpcomingRidesBusy = true;
                // The whole list is replaced in one range operation, with rides sorted by pickup
                // time, earliest first.
                var items = await _clientService.GetUpcomingBookingRequests(takeCount: 10);
                UpcomingRides.ReplaceRange(items.OrderBy(x => x.PickupDateTime).Select(Map));
                RaisePropertyChanged(nameof(HasUpcomingRides));
            }
            catch (Exception exception)
            {
                TrackError(exception.Message, exception);
            }
            finally
            {
                IsUpcomingRidesBusy = false;
            }
        }

        private async Task CancelUpcomingTripAsync(MyUpcomingRideModel model)
        {
            // A null model returns before any flag is set, so nothing needs resetting.
            if (model == null) return;

            try
            {
                // On success this method returns with the flag still set. The popup's accept and
                // decline commands clear it, and the catch blocks below clear it when the fee
                // lookup or the popup push fails.
                UpcomingRideIsBusy = true;

                CancellationFeeViewModel cancelFees;
                // IsBusy covers only the fee lookup. If the lookup throws, the inner finally
                // clears IsBusy and the outer catch clears UpcomingRideIsBusy.
                try
                {
                    IsBusy = true;
                    cancelFees = await _clientService.GetCancellationFees(model.Id);
                }
                finally
                {
                    IsBusy = false;
                }

                // A fee of 2.5 formats with F2 as "€2.50". With no fee value, the plain question
                // is used.
                string message = cancelFees.Fee.HasValue
                    ? $"Are you sure you want to cancel your ride ? You will be charged with a €{cancelFees.Fee.Value:F2} fee upon cancelation."
                    : "Are you sure you want to cancel your ride ?";

                // Declared before assignment so the accept lambda can capture the variable and
                // later remove this same popup. The lambda runs only after the assignment has
                // finished.
                ConfirmationPopup popup = null;
                popup = new ConfirmationPopup
                {
                    CloseWhenBackgroundIsClicked = false,
                    Text = message,
                    AcceptText = "Yes",
                    AcceptCommand = new DelegateCommand(async () =>
                    {
                        try
                        {
                            IsBusy = true;
                            await _clientService.CancelTransferBookingRequest(model.Id);

                            var items = await _clientService.GetUpcomingBookingRequests(takeCount: 10);
                            UpcomingRides.ReplaceRange(items.OrderBy(x => x.PickupDateTime).Select(Map));
                            RaisePropertyChanged(nameof(HasUpcomingRides));
                        }
                        catch (BusinessException businessException)
                        {
                            // "CAN_NOT_CANCEL" gets a user-facing apology; any other business
                            // error is only tracked.
                            if (string.CompareOrdinal(businessException.StatusCode, "CAN_NOT_CANCEL") == 0)
                            {
                                await DialogPopup.ShowError("Sorry", $"but this ride can not be cancelled.");
                            }
                            else
                            {
                                TrackError(businessException);
                            }
                        }
                        catch (Exception exception)
                        {
                            // Any other failure shows its message to the user directly.
                            await DialogPopup.ShowError("Error", exception.Message);
                        }
                        finally
                        {
                            try
                            {
                                // The popup is removed whether the cancellation worked or failed,
                                // under an error dialog shown above it. The inner finally still
                                // clears both flags if RemovePageAsync throws.
                                await PopupNavigation.Instance.RemovePageAsync(popup);
                            }
                            finally
                            {
                                IsBusy = false;
                                UpcomingRideIsBusy = false;
                            }
                        }

                    }, () => !IsBusy).ObservesProperty(() => IsBusy),
                    DeclineText = "No",
                    DeclineCommand = new DelegateCommand(async () =>
                    {
                        try
                        {
                            // Decline pops the top popup rather than removing this one by
                            // reference. The finally clears the flag even if the pop throws.
                            await PopupNavigation.Instance.PopAsync();
                        }
                        finally
                        {
                            UpcomingRideIsBusy = false;
                        }
                    })
                };

                // The push returns as soon as the popup is shown; the flag stays set until one of
                // the two commands runs.
                await PopupNavigation.Instance.PushAsync(popup);

            }
            catch (BusinessException businessException)
            {
                // Reached only by failures before or during the push, such as the fee lookup.
                // These mirror the accept command's business error handling.
                if(string.CompareOrdinal(businessException.StatusCode, "CAN_NOT_CANCEL") == 0)
                {
                    await DialogPopup.ShowError("Sorry", $"but this ride can not be cancelled.");
                }
                else
                {
                    TrackError(businessException);
                }

                UpcomingRideIsBusy = false;
            }
            catch (Exception exception)
            {
                TrackError(exception);
                UpcomingRideIsBusy = false;
            }
        }

        private async Task ShowNotesAsync(MyUpcomingRideModel model)
        {
            // The callback receives the text entered in the popup. It sends an update only when
            // the notes really changed.
            await BookingNotesPopup.Show(model.Notes, async newNotes=>
            {
                // Blank covers null, empty and whitespace: Notes null with an input of "  " sends
                // nothing, while Notes "a" with an input of "" sends an update with empty notes.
                if (string.IsNullOrWhiteSpace(newNotes) && string.IsNullOrWhiteSpace(model.Notes))
                {
                    return;
                }

                // Check if the is the same notes
                if (string.CompareOrdinal(model.Notes, newNotes) == 0)
                {
                    return;
                }

                // Update the booking notes
                await SafeExecute(async () =>
                {
                    await _clientService.UpdateBookingRequestNotes(new UpdateBookingRequestNotesModel
                    {
                        BookingRequestId = model.BookingRequestId,
                        Notes = newNotes
                    });

                    // The local model changes only after the service call returns, so a thrown
                    // error leaves the old notes in place.
                    model.Notes = newNotes;
                });

            });
        }

        private MyRideModel Map(TorrizoBookingViewModel model)
        {
            // A blank driver image URL falls back to the bundled default avatar. The map image is
            // requested as the "final" variant.
            return new MyRideModel
            {
                Id = model.TransferBookingRequestId,
                Status = model.Status,
                DriverName = model.DriverName,
                DriverImageUrl = !string.IsNullOrWhiteSpace(model.DriverImageUrl) ? model.DriverImageUrl : "client_default_avatar.png",
                DriverCarType = model.DriverCarType,
                DriverCarCategoryName = model.DriverCarCategoryName,
                DriverCarCategoryDescription = model.DriverCarCategoryDescription,
                Price = model.Price,
                RideImageLowUrl = model.RideImageLowUrl,
                RideImageHighUrl = model.RideImageHighUrl,
                PickupAddress = model.PickupAddress,
                DropoffAddress = model.DropoffAddress,
                DropoffDateTime = model.DropoffDateTime,
                PaymentMethod = MapPaymentMethod(model),
                RideImageSource = GetRideImage(model.TransferBookingRequestId, _tripImageSize, true)
            };
        }

        private MyUpcomingRideModel Map(UpcomingBookingRequestViewModel model)
        {
            // Pickup and dropoff locations are cloned. When the price is fixed, EstimatedPrice
            // shows the fixed Price instead of the service's estimate.
            return new MyUpcomingRideModel
            {
                Id = model.BookingId,
                BookingRequestId = model.BookingRequestId,
                Notes = model.Notes,
                PickupDateTime = model.PickupDateTime,
                PickupLocation = model.PickupLocation.Clone(),
                DropoffLocation = model.DropoffLocation.Clone(),
                DriverImageUrl = !string.IsNullOrWhiteSpace(model.DriverImageUrl) ? model.DriverImageUrl : "client_default_avatar.png",
                RideImageLowUrl = model.RideImageLowUrl,
                RideImageHighUrl = model.RideImageHighUrl,
                TorrizoCategory = model.TorrizoCategory,
                IsPaid = model.IsPaid,
                Price = model.Price,
                EstimatedPrice = model.FixedPrice ? model.Price : model.EstimatedPrice,
                ExtraFees = model.ExtraFees,
                DriverName = model.DriverName,
                DriverCarTypeMake = model.DriverCarTypeMake,
                DriverCarTypeModel = model.DriverCarTypeModel,
                DriverCarCategoryName = model.DriverCarCategoryName,
                DriverCarCategoryDescription = model.DriverCarCategoryDescription,
                DriverCarLicenseNumber = model.DriverCarLicenseNumber,
                RideImageSource = GetRideImage(model.BookingId, _tripImageSize, false)
            };
        }

        private string MapPaymentMethod(TorrizoBookingViewModel model)
        {
            // Cash is labelled directly. PayPal shows the account of the cached PayPal method, or
            // "PayPal" if none is cached. Any other type that is not a credit card gets "????".
            if (model.PaymentMethod == PaymentMethodExtended.Cash)
                return "Cash";
            if (model.PaymentMethod == PaymentMethodExtended.PayPal)
                return _paymentMethods.SingleOrDefault(x => x.PaymentMethodType == PaymentMethodExtended.PayPal)?.PayPalInfo.Account ?? "PayPal";
            if (model.PaymentMethod != PaymentMethodExtended.CreditCard)
                return "????";

            // A card is matched by its Stripe card id among the cached methods. A match on a card
            // ending in 4242 gives "**** 4242"; no match gives "Credit Card".
            var card = _paymentMethods.SingleOrDefault(x => x.PaymentMethodType == PaymentMethodExtended.CreditCard && x.CardInfo.Id == model.StripeCardId);
            return card != null ? $"**** {card.CardInfo.Last4}" : "Credit Card";
        }

        private ImageSource GetRideImage(long transferBookingId, Size size, bool completed)
        {
            // For id 42 at 300.7 by 150 in the completed list, the int casts truncate the size and
            // the key is "Id-42-300x150-final.png". The same ride at another size gets a different
            // cache entry.
            var key = $"Id-{transferBookingId}-{(int)size.Width}x{(int)size.Height}-{(completed ? "final" : "upcoming")}.png";
            // The stream delegate is not run here; it runs only when the image is actually loaded.
            return new StreamWithKeyImageSource
            {
                Key = key,
                Stream = (token) => GetStaticMapAsync(token, key, transferBookingId, size, completed)
            };
        }

        private async Task<Stream> GetStaticMapAsync(CancellationToken token, string key, long id, Size size, bool completed)
        {
            // A disk cache hit under the same key skips the network request entirely.
            if (await ImageService.Instance.Config.DiskCache.ExistsAsync(key))
                return await ImageService.Instance.Config.DiskCache.TryGetStreamAsync(key);

            var byteArray = await _helperService.GetStaticMapForRide(id, (int)size.Width, (int)size.Height, completed);
            // The bytes are queued for saving for 90 days, and a fresh memory stream is returned
            // at once, without waiting for the save.
            await ImageService.Instance.Config.DiskCache.AddToSavingQueueIfNotExistsAsync(key, byteArray, TimeSpan.FromDays(90));

            return new MemoryStream(byteArray);
        }

        private void CreateSubscriptions()
        {
            // Disposing first keeps repeated navigations from stacking duplicate handlers.
            DisposeSubscriptions();

            _refreshSubscription = _eventAggregator.GetEvent<RefreshTripsEvent>().Subscribe(data =>
            {
                // Only the exact ordinal payload "UPCOMING" triggers a reload; the completed list
                // is never refreshed by this event.
                if (string.IsNullOrWhiteSpace(data))
                    return;

                if (string.CompareOrdinal(data, "UPCOMING") == 0)
                    RefreshUpcomingRidesCommand.Execute();

            });
        }

        private void DisposeSubscriptions()
        {
            // Nulling the field after disposing makes repeated calls, from both navigation
            // methods, harmless.
            if (_refreshSubscription != null)
            {
                _refreshSubscription.Dispose();
                _refreshSubscription = null;
            }
        }
    }
}
