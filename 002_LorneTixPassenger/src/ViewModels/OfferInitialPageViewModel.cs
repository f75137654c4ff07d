/*
 * Runs the food-offers walkthrough of five animation steps and its exits back to the main page.
 * NavigateToOffersCommand moves CurrentIndex through the steps, and the CurrentIndex setter keeps
 * ButtonText in step with it. From the last step, the command goes back with the drop-off state
 * and a flag saying the walkthrough was seen. GoBackCommand returns with the initial main-page
 * state instead. NavigateToHistoryCommand tries to resolve the device's last known location into
 * an address, then opens the offers page in "history" mode with or without that location.
 */
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Exceptions;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using LorneTix.Passenger.Views.Popups;
using MvvmHelpers;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Essentials;

namespace LorneTix.Passenger.ViewModels
{
    public class OfferInitialPageViewModel : ViewModelBase
    {
        private int _currentIndex;
        private string _pageTitle;
        private string _buttonText;
        private string _displayText;

        public OfferInitialPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ISettingsService settingsService) : base(navigationService, pageDialogService, settingsService)
        {
            PageTitle = "Aegean food";
            ButtonText = "SKIP";
            DisplayText = "Order premium food delivered at your place. Choose from exclusive international restaurants, to the best greek traditional taverns and delicious pastry shops. Our drivers will pick up your favourite plates and have them at your door within 40 minutes.";

            // The five items are indexed 0 to 4, matching the index 4 checks in
            // NavigateToOffersCommand and CurrentIndex.
            WalkthroughtItems = new ObservableRangeCollection<WalkthroughtItem>();
            WalkthroughtItems.AddRange(new List<WalkthroughtItem>
            {
                new WalkthroughtItem{ JSON="Offers1.json"},
                new WalkthroughtItem{ JSON="Offers2.json"},
                new WalkthroughtItem{ JSON="Offers3.json"},
                new WalkthroughtItem{ JSON="Offers4.json"},
                new WalkthroughtItem{ JSON="Offers5.json"}
            }, NotifyCollectionChangedAction.Add);

            GoBackCommand = new DelegateCommand(() => NavigationService.GoBackAsync(new NavigationParameters
            {
                {"IMainPageState", InitialMainPageState.Instance }
            }));

            NavigateToOffersCommand = new DelegateCommand(() => 
            {
                // Below 4 the command only advances a step. At 4, the last item, it leaves the
                // walkthrough. Adding or removing items means changing both hard-coded 4s.
                if (CurrentIndex < 4)
                {
                    CurrentIndex++;
                }
                else
                {
                    // SeenFoodWalkThrough is passed back together with the drop-off state and an
                    // empty parameter set for that state.
                    NavigationService.GoBackAsync(new NavigationParameters
                    {
                        {"IMainPageState", OrderDropOffPageState.Instance },
                        {"NavigationParameters", new NavigationParameters() },
                        {"SeenFoodWalkThrough", true }
                    });
                }
            });

            NavigateToHistoryCommand = new DelegateCommand(async () => 
            {
                try
                {
                    IsBusy = true;
                    var navigationParams = new NavigationParameters() { { "useMode", "history" } };
                    // When no location is available, the "Location" parameter is left out and the
                    // offers page opens in history mode without it.
                    var location = await GeolocationServiceHelper.GetSafeLastKnownLocationAsync();
                    if (location != null)
                    {
                        // Only the first placemark is used. If there is none, the null-conditional
                        // accesses give null parts, which concatenate as empty strings.
                        var placeMark = (await Geocoding.GetPlacemarksAsync(location)).FirstOrDefault();
                        // Builds "thoroughfare[ sub-thoroughfare], locality, country". The
                        // sub-thoroughfare and its leading space are added only when it is not
                        // null.
                        var address = placeMark?.Thoroughfare + (placeMark?.SubThoroughfare != null ? " " + placeMark?.SubThoroughfare : "" )
                                      + ", " + placeMark?.Locality + ", " + placeMark?.CountryName;

                        var locationViewModel = new TorrizoLocationViewModel()
                        {
                            Address = address,
                            Geography = new LatLng() { Lat = location.Latitude, Lng = location.Longitude }
                        };

                        navigationParams.Add("Location", locationViewModel);
                    }

                    await NavigationService.NavigateToViewModelAsync<OffersPageViewModel>(navigationParams);
                }
                catch (BusinessException e)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                    await DialogPopup.ShowError("Error", e.Message, "Ok");
                }
                catch (System.Exception e)
                {
                    TrackError(e);
                }
                finally
                {
                    // Runs on success and on both error paths, so the busy state is always
                    // cleared.
                    IsBusy = false;
                }
            });
        }

        public string PageTitle
        {
            get => _pageTitle;
            set => SetProperty(ref _pageTitle, value);
        }

        public string DisplayText
        {
            get => _displayText;
            set => SetProperty(ref _displayText, value);
        }

        public int CurrentIndex
        {
            get => _currentIndex;
            // The callback runs only when the index actually changes. It sets "GOT IT" at index 4,
            // the last step, and "SKIP" everywhere else.
            set => SetProperty(ref _currentIndex, value, () => ButtonText = value == 4 ? "GOT IT" : "SKIP" );
        }

        public string ButtonText
        {
            get => _buttonText;
            set => SetProperty(ref _buttonText, value);
        }

        public DelegateCommand GoBackCommand { get; }
        public DelegateCommand NavigateToOffersCommand { get; }
        public DelegateCommand NavigateToHistoryCommand { get; }
        public ObservableRangeCollection<WalkthroughtItem> WalkthroughtItems { get; }
    }
}
