using System;
using System.Threading.Tasks;
using LorneTix.Passenger.Events;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Rensaria.Services.Abstractions;

namespace LorneTix.Passenger.ViewModels
{
    /// <summary>
    /// The side menu: the rider's name, photo and rating, the menu entries and "Schedule Ride".
    /// Its navigation goes through the main page, which owns the navigation stack.
    /// </summary>
    public class MasterDetailPageViewModel : ViewModelBase
    {
        private const string DefaultClientAvatar = "client_default_avatar.png";

        private readonly IAccountService _accountService;
        private readonly IVersionInfo _versionInfo;
        private string _firstName;
        private string _profileImage = DefaultClientAvatar;
        private decimal _rating;
        private bool _isBookLaterAvailable;

        public string FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName, value);
        }

        public string ProfileImage
        {
            get => _profileImage;
            set => SetProperty(ref _profileImage, value);
        }

        public decimal Rating
        {
            get => _rating;
            set => SetProperty(ref _rating, value);
        }

        public bool IsBookLaterAvailable
        {
            get => _isBookLaterAvailable;
            set => SetProperty(ref _isBookLaterAvailable, value);
        }

        public string Version => _versionInfo.Version;

        public bool IsDevOrTestEnv => SettingsService.IsDevOrTestEnv;

        public DelegateCommand<string> NavigateCommand { get; }

        public DelegateCommand BookLaterCommand { get; }

        public MasterDetailPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ISettingsService settingsService,
            IEventAggregator eventAggregator, IAccountService accountService, IVersionInfo versionInfo)
            : base(navigationService, pageDialogService, settingsService)
        {
            _accountService = accountService;
            _versionInfo = versionInfo;

            NavigateCommand = new DelegateCommand<string>(path =>
            {
                eventAggregator.GetEvent<ShowHideMenuEvent>().Publish(false);

                // The main page navigates; a menu page pushed from here would land outside its
                // navigation stack.
                eventAggregator.GetEvent<MasterDetailWorkAroundNavigateEvent>().Publish(
                    new NavigationContext { Path = path, Parameters = path == "WalletPage" ? new NavigationParameters() { { "forceAllowElectronicPayments", true } } : null });
            });

            // The main page adds the location mode to the parameters, so they must not be null.
            BookLaterCommand = new DelegateCommand(() =>
            {
                eventAggregator.GetEvent<ShowHideMenuEvent>().Publish(false);
                eventAggregator.GetEvent<MasterDetailWorkAroundNavigateEvent>().Publish(
                    new NavigationContext { Path = "BOOK_LATER", Parameters = new NavigationParameters() });
            });

            eventAggregator.GetEvent<BookLaterAvailabilityEvent>().Subscribe(x => IsBookLaterAvailable = x);

            // The profile page publishes after it changed the profile on the server, so the copy
            // is fetched again instead of read locally.
            eventAggregator.GetEvent<RefreshProfileEvent>().Subscribe(async x => await RefreshProfileAsync(!x));
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                await RefreshProfileAsync(true);
            }
        }

        /// <summary>
        /// A profile that cannot be loaded leaves the menu as it is; the error is only tracked.
        /// </summary>
        private async Task RefreshProfileAsync(bool useLocal)
        {
            try
            {
                var profile = await _accountService.GetUserProfile(useLocal);
                if (profile == null)
                {
                    return;
                }

                FirstName = profile.FirstName;
                ProfileImage = !string.IsNullOrWhiteSpace(profile.PhotoUrl) ? profile.PhotoUrl : DefaultClientAvatar;
                Rating = profile.ClientProfile?.Rating ?? default;
            }
            catch (Exception e)
            {
                TrackError("RefreshProfile", e);
            }
        }
    }
}
