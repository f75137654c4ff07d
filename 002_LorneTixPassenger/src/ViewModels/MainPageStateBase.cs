using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using LorneTix.Passenger.Events;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.Views.Popups;
using Prism.Commands;
using Prism.Navigation;
using Rensaria.Services.Abstractions.Models;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace LorneTix.Passenger.ViewModels
{
    /// <summary>
    /// Base state for the main map screen. Derived states override the visibility and image
    /// defaults below.
    /// </summary>
    public abstract class MainPageStateBase : INotifyPropertyChanged, IMainPageState
    {
        private bool _chooseLocations;
        private bool _isMarkerVisible;
        private bool _isLocationAddressVisible;
        private readonly List<View> _views = new List<View>();
        private IDisposable _driverUpdates;
        private bool _isSettingSearchText;

        public abstract string NavBarTitle { get; }

        public abstract GridLength MapHeight { get; }

        public abstract bool IsMenuButtonVisible { get; }

        public abstract bool IsRecenterButtonVisible { get; }

        public abstract bool IsChooseVehicleCtrlVisible { get; }

        public abstract bool OnBackButtonPressed();

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual bool SetProperty<T>(
            ref T storage, 
            T value, 
            [CallerMemberName] string propertyName = null)
        {
            // Equal values store nothing, raise no event and return false.
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected virtual bool SetProperty<T>(
            ref T storage, 
            T value, 
            Action onChanged, 
            [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            // The callback runs after the new value is stored but before PropertyChanged, so
            // listeners already see its side effects.
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Reads Model.IsBusy, which SafeExecuteAsync sets and clears.
        /// </summary>
        public bool IsBusy
        {
            get => Model.IsBusy;
        }

        public virtual bool IsNavBarVisible => true;

        public virtual string NavBarButtonImage => "back.png";

        public virtual string NavBarImage => null;

        public virtual bool IsNavCancelVisible => false;

        public virtual bool IsNavNavVisible => true;

        public virtual string NavBarSubImage => null;

        public virtual bool IsNavBarSubImageVisible => false;

        public bool ChooseLocations
        {
            get => _chooseLocations;
            set => SetProperty(ref _chooseLocations, value);
        }

        public virtual bool IsConfirmPickupCtrlVisible => false;

        public virtual bool IsConfirmDropoffCtrlVisible => false;
        
        public bool IsLocationAddressVisible
        {
            get => _isLocationAddressVisible;
            set => SetProperty(ref _isLocationAddressVisible, value);
        }

        public MainPageViewModel Model { get; }

        public virtual Task OnExit(INavigationParameters parameters)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Clears the previous state's recenter target and distance, so a state starts without
        /// inheriting them. Overrides that call the base must set their own target afterwards.
        /// </summary>
        public virtual Task OnEnter(INavigationParameters parameters)
        {
            Model.RecenterTo = null;
            Model.RecenterDistance = null;

            return Task.CompletedTask;
        }

        public virtual void ShowOrHideChooseOnMap(MainPageViewModel model, bool show)
        {
        }

        public virtual bool OnNavigatedTo(INavigationParameters parameters) => false;

        public virtual bool OnNavigatedFrom(INavigationParameters parameters) => false;

        public virtual void OnLayoutChanged(LayoutContext ctx)
        {
            // Passes RecenterTo as it stands. This is null after OnEnter unless the state has set
            // a target since.
            Model.RecenterCommand.Execute(Model.RecenterTo);
        }

        public virtual void OnAppearing()
        {
        }

        public virtual Task HandlePinClicked(PinClickedEventArgs args)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// By default a state declines every notification.
        /// </summary>
        public virtual Task<bool> CanProcess(IDictionary<string, object> args)
        {
            return Task.FromResult(false);
        }

        public virtual Task ProcessNotification(IDictionary<string, object> args)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Takes the assigned driver, the trip's pickup and drop-off pins and the routes off the
        /// map, so the next trip draws its own.
        /// </summary>
        protected void RemoveTripFromMap()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var pin in Model.Map.Pins.Where(x => x.Label == "THE_DRIVER" || x.Label == "TRIP_PICKUP_PIN" || x.Label == "TRIP_DROPOFF_PIN").ToList())
                {
                    Model.Map.Pins.Remove(pin);
                }

                Model.Map.Polylines.Clear();
            });
        }

        /// <summary>
        /// The nav bar's back, in the states that show one; their OnBackButtonPressed runs it
        /// through GoBack.
        /// </summary>
        public DelegateCommand GoBackCommand { get; protected set; }

        /// <summary>
        /// The nav bar's Cancel, in the states that show one.
        /// </summary>
        public DelegateCommand CancelCommand { get; protected set; }

        /// <summary>
        /// Runs GoBackCommand, so the phone's back button does what the nav bar's does, and
        /// returns false.
        /// </summary>
        protected bool GoBack()
        {
            GoBackCommand.Execute();
            return false;
        }

        /// <summary>
        /// Puts one of the state's own views on the page with <paramref name="add"/> (the page's
        /// AddHeader, AddContent, AddFooter or AddOverlay), bound to this state and hidden until
        /// ShowViews.
        /// </summary>
        protected T AddView<T>(T view, Action<View> add) where T : View
        {
            view.BindingContext = this;
            view.IsVisible = false;
            add(view);
            _views.Add(view);

            return view;
        }

        /// <summary>
        /// Shows or hides the views added with AddView, in the order they were added.
        /// </summary>
        protected void ShowViews(bool visible)
        {
            foreach (var view in _views)
            {
                view.IsVisible = visible;
            }
        }

        /// <summary>
        /// Raises PropertyChanged for each of the named page model properties when the page model
        /// raises it, for the views that bind them through the state.
        /// </summary>
        protected void ForwardModelChanges(params string[] propertyNames)
        {
            Model.PropertyChanged += (sender, args) =>
            {
                if (Array.IndexOf(propertyNames, args.PropertyName) >= 0)
                {
                    RaisePropertyChanged(args.PropertyName);
                }
            };
        }

        /// <summary>
        /// Hides what the idle map shows besides the map (the food buttons, the map type toggle,
        /// the marker and the where-to box) and takes book-later off the menu. The food history
        /// button and the map type toggle are shown instead when asked.
        /// </summary>
        protected void HideIdleMapControls(bool showFoodHistory = false, bool showMapTypeToggle = false)
        {
            Model.IsObnozaFoodVisible = false;
            Model.IsFoodHistoryVisible = showFoodHistory;
            Model.EventAggregator.GetEvent<BookLaterAvailabilityEvent>().Publish(false);
            Model.IsToggleMapTypeButtonVisible = showMapTypeToggle;
            Model.IsMarkerVisible = false;
            Model.IsWhereToVisible = false;
        }

        /// <summary>
        /// Looks the driver up for the state named <paramref name="stateName"/> every
        /// "RefreshIntervalInSeconds" (10 by default) until StopDriverUpdates.
        /// </summary>
        protected void StartDriverUpdates(string stateName)
        {
            _driverUpdates?.Dispose();
            _driverUpdates = Observable
                .Interval(TimeSpan.FromSeconds(Model._settingsService.GetValueOrDefault("RefreshIntervalInSeconds", 10)))
                .Subscribe(async x => await Model.UpdateDriverLocationAsync(stateName));
        }

        /// <summary>
        /// Stops the lookups that StartDriverUpdates started.
        /// </summary>
        protected void StopDriverUpdates()
        {
            _driverUpdates?.Dispose();
            _driverUpdates = null;
        }

        /// <summary>
        /// Calls <paramref name="handler"/> with a new location at the map's centre, without an
        /// address, each time the map stops moving, until the returned subscription is disposed.
        /// </summary>
        protected IDisposable WhenMapStops(Func<TorrizoLocationViewModel, Task> handler)
        {
            return Observable
                .FromEventPattern<CameraIdledEventArgs>(Model.Map, "CameraIdled")
                .Subscribe(async x => await handler(new TorrizoLocationViewModel
                {
                    Geography = new LatLng { Lat = x.EventArgs.Position.Target.Latitude, Lng = x.EventArgs.Position.Target.Longitude }
                }));
        }

        /// <summary>
        /// Sets the place id, name and address of <paramref name="location"/> from the first
        /// address found at its coordinates; with none found it stays as it is. A failed lookup
        /// throws.
        /// </summary>
        protected async Task FillAddressAsync(TorrizoLocationViewModel location)
        {
            var result = (await Model.GoogleMapsService.ReverseGeocodeAsync(location.Geography))?.Results?.FirstOrDefault();

            if (result != null)
            {
                location.PlaceId = result.PlaceId;
                location.Name = Model.GetDisplayAddress(result);
                location.Address = result.FormattedAddress;
            }
        }

        /// <summary>
        /// The place's name, or its address when the name is blank; null without a place.
        /// </summary>
        protected static string DisplayName(TorrizoLocationViewModel location)
        {
            return location == null ? null : (!string.IsNullOrWhiteSpace(location.Name) ? location.Name : location.Address);
        }

        /// <summary>
        /// The place a tapped row stands for: through place details when the row has a place id
        /// (null when they have no coordinates, even if the row carries its own location),
        /// otherwise the row's own location. Null for the empty and error rows.
        /// </summary>
        protected async Task<TorrizoLocationViewModel> ResolveLocationAsync(AddressLink addressLink)
        {
            if (addressLink == null || addressLink == AddressLink.Empty || addressLink == AddressLink.Error)
            {
                return null;
            }

            if (!string.IsNullOrWhiteSpace(addressLink.PlaceId))
            {
                var details = await Model.GoogleMapsService.GetDetails(addressLink.PlaceId);
                var coords = details.Item?.Geometry?.Location;

                return coords == null ? null : new TorrizoLocationViewModel
                {
                    PlaceId = details.Item.PlaceId,
                    Name = details.Item.Name,
                    Address = details.Item.FormattedAddress,
                    Geography = new LatLng { Lat = coords.Latitude, Lng = coords.Longitude }
                };
            }

            return addressLink.Location == null ? null : new TorrizoLocationViewModel
            {
                Name = addressLink.Header,
                Address = addressLink.Address,
                Geography = addressLink.Location
            };
        }

        /// <summary>
        /// Writes a search text from code, which SearchWhenTyped does not search for.
        /// </summary>
        protected void SetSearchText(Action write)
        {
            try
            {
                _isSettingSearchText = true;
                write();
            }
            finally
            {
                _isSettingSearchText = false;
            }
        }

        /// <summary>
        /// Searches places for the text that <paramref name="searchText"/> reads, 700 ms after
        /// typing stops in a property that <paramref name="isSearchText"/> accepts. Texts written
        /// with SetSearchText start no search.
        /// </summary>
        protected void SearchWhenTyped(Func<string, bool> isSearchText, Func<string> searchText)
        {
            Observable.FromEventPattern<PropertyChangedEventArgs>(this, nameof(PropertyChanged))
                .Where(e => !_isSettingSearchText && isSearchText(e.EventArgs.PropertyName))
                .Throttle(TimeSpan.FromMilliseconds(700), Scheduler.Default)
                .Subscribe(async e => await SearchPredictionsAsync(searchText()));
        }

        /// <summary>
        /// Searches places by the typed text, near the last known position when there is one, and
        /// shows them in place of the quick links. Blank text hides the results.
        /// </summary>
        protected async Task SearchPredictionsAsync(string searchText)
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

        protected MainPageStateBase(MainPageViewModel model)
        {
            Model = model;
        }

        /// <summary>
        /// Sets IsBusy before running the action and clears it in finally, so the flag drops after
        /// a failed action too. NavigationException shows its own message as the title and the
        /// inner exception's message, which may be null, as the body. Any other exception is shown
        /// under the title "Error".
        /// </summary>
        protected async Task SafeExecuteAsync(Func<Task> func)
        {
            try
            {
                Model.IsBusy = true;
                await func();
            }
            catch (NavigationException e)
            {
                await DialogPopup.ShowError(e.Message, e.InnerException?.Message, "Ok", null);
            }
            catch (Exception e)
            {
                await DialogPopup.ShowError("Error", e.Message, "Ok", null);
            }
            finally
            {
                Model.IsBusy = false;
            }
        }
    }
}
