using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels;
using LorneTix.Passenger.Views;
using Prism.Ioc;
using Rensaria.Services;
using Rensaria.Services.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace LorneTix.Passenger
{
    /// <summary>
    /// The application: registers the services and pages, then opens the start-up page.
    /// </summary>
    public partial class App
    {
        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }

        protected override async void OnInitialized()
        {
            InitializeComponent();

            await NavigationService.NavigateToInitializePageAsync();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            var settings = new SettingsService();
            var apiServices = new ApiServices(settings);
            containerRegistry.RegisterInstance<ISettingsService>(settings);
            containerRegistry.RegisterInstance(apiServices);
            containerRegistry.RegisterInstance<IAccountService>(apiServices);
            containerRegistry.RegisterInstance<IAuthenticationService>(apiServices);
            containerRegistry.RegisterInstance<IClientService>(apiServices);
            containerRegistry.RegisterInstance<IHelperService>(apiServices);
            containerRegistry.RegisterInstance<IMessagingService>(apiServices);
            containerRegistry.RegisterInstance<IOfferService>(apiServices);
            containerRegistry.RegisterInstance<IGoogleMapsService>(new GoogleMapsService(
                settings.GetValueOrDefault("GoogleMapsUrl", "https://maps.googleapis.com/maps"),
                settings.GetValueOrDefault("GoogleMapsKey", string.Empty),
                settings.GetValueOrDefault("GooglePlacesKey", string.Empty),
                settings.GetValueOrDefault("GoogleGeocodeKey", string.Empty)));
            containerRegistry.RegisterSingleton<PassengerService>();

            containerRegistry.RegisterForNavigation<NavigationPage>("Navigation");
            containerRegistry.RegisterForNavigation<InitializePage, InitializePageViewModel>();
            containerRegistry.RegisterForNavigation<WelcomePage, WelcomePageViewModel>();
        }
    }
}
