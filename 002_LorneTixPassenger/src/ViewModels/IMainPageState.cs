/*
 * Defines what one state of the main page exposes and handles. It exposes read-only flags and
 * strings for the navigation bar, the map height and the visible controls. It also has hooks for
 * entering, exiting, navigation, layout, appearing, back presses, pin clicks and notifications.
 * Enter and exit run asynchronously, while the navigation hooks return a bool synchronously.
 */
using Prism.Navigation;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace LorneTix.Passenger.ViewModels
{
    public interface IMainPageState
    {
        bool IsBusy { get; }

        bool IsNavBarVisible { get; }
        string NavBarButtonImage { get; }
        string NavBarTitle { get; }
        string NavBarImage { get; }
        bool IsNavCancelVisible { get; }
        bool IsNavNavVisible { get; }
        bool IsNavBarSubImageVisible { get; }
        string NavBarSubImage { get; }

        /// <summary>
        /// The height is a Xamarin.Forms GridLength, so a state can give the map an absolute,
        /// star-proportional or auto size.
        /// </summary>
        GridLength MapHeight { get; }

        bool ChooseLocations { get; }
        bool IsMenuButtonVisible { get; }
        bool IsRecenterButtonVisible { get; }
        bool IsConfirmPickupCtrlVisible { get; }
        bool IsConfirmDropoffCtrlVisible { get; }
        /// <summary>
        /// This is the only member with a setter, so callers can change address visibility
        /// directly. Every other value is read-only through this interface.
        /// </summary>
        bool IsLocationAddressVisible { get; set; }


        bool OnBackButtonPressed();
        Task OnExit(INavigationParameters parameters);
        Task OnEnter(INavigationParameters parameters);
        /// <summary>
        /// Receives the MainPageViewModel as an argument instead of getting it through this
        /// interface.
        /// </summary>
        void ShowOrHideChooseOnMap(MainPageViewModel model, bool show);

        #region Navigation
        bool OnNavigatedTo(INavigationParameters parameters);
        bool OnNavigatedFrom(INavigationParameters parameters);
        #endregion

        #region Appearing
        void OnLayoutChanged(LayoutContext ctx);
        void OnAppearing();
        #endregion

        Task HandlePinClicked(PinClickedEventArgs args);

        #region Notification

        /// <summary>
        /// These match the INotificationProcessor signatures, so a page state can take part in
        /// notification handling without implementing that interface.
        /// </summary>
        Task<bool> CanProcess(IDictionary<string, object> args);
        Task ProcessNotification(IDictionary<string, object> args);

        #endregion
    }
}
