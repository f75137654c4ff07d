using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.Views.Popups;
using Prism.Navigation;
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
