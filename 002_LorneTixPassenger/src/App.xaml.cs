using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels;
using LorneTix.Passenger.ViewModels.Offers;
using LorneTix.Passenger.ViewModels.Registration;
using LorneTix.Passenger.Views;
using LorneTix.Passenger.Views.Offers;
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
            containerRegistry.RegisterInstance<IDriverService>(apiServices);
            containerRegistry.RegisterInstance<IGoogleMapsService>(new GoogleMapsService(
                settings.GetValueOrDefault("GoogleMapsUrl", "https://maps.googleapis.com/maps"),
                settings.GetValueOrDefault("GoogleMapsKey", string.Empty),
                settings.GetValueOrDefault("GooglePlacesKey", string.Empty),
                settings.GetValueOrDefault("GoogleGeocodeKey", string.Empty)));
            containerRegistry.RegisterSingleton<PassengerService>();

            containerRegistry.RegisterForNavigation<NavigationPage>("Navigation");
            containerRegistry.RegisterForNavigation<Views.MasterDetailPage, MasterDetailPageViewModel>("Master");
            containerRegistry.RegisterForNavigation<InitializePage>();
            containerRegistry.RegisterForNavigation<WelcomePage>();
            containerRegistry.RegisterForNavigation<WelcomeBackPage>();
            containerRegistry.RegisterForNavigation<SelectCountryPhoneCodePage>("SelectCountryPhoneCode");
            containerRegistry.RegisterForNavigation<VerifyPhoneNumberPage>();
            containerRegistry.RegisterForNavigation<RegistrationEmailPage, RegistrationEmailPageViewModel>();
            containerRegistry.RegisterForNavigation<RegistrationPasswordPage, RegistrationPasswordPageViewModel>();
            containerRegistry.RegisterForNavigation<RegistrationNamePage, RegistrationNamePageViewModel>();
            containerRegistry.RegisterForNavigation<RegistrationPersonalDataPage>();
            containerRegistry.RegisterForNavigation<RegistrationSuccessPage>();
            containerRegistry.RegisterForNavigation<ResetPasswordPage>();
            containerRegistry.RegisterForNavigation<ResetPasswordSuccessPage>();
            containerRegistry.RegisterForNavigation<MainPage>();
            containerRegistry.RegisterForNavigation<LocationRequiredPage>();
            containerRegistry.RegisterForNavigation<ProfilePage>();
            containerRegistry.RegisterForNavigation<WalletPage>();
            containerRegistry.RegisterForNavigation<AddPaymentMethodPage>();
            containerRegistry.RegisterForNavigation<AddCreditCardPage>();
            containerRegistry.RegisterForNavigation<MyRidesPage>();
            containerRegistry.RegisterForNavigation<ReceiptPage>();
            containerRegistry.RegisterForNavigation<RatingPage>();
            containerRegistry.RegisterForNavigation<PaymentFailedPage>();
            containerRegistry.RegisterForNavigation<Secure3dPage>();
            containerRegistry.RegisterForNavigation<SettingsPage>();
            containerRegistry.RegisterForNavigation<PromoPage>();
            containerRegistry.RegisterForNavigation<ContactUsPage>();
            containerRegistry.RegisterForNavigation<LegalPage>();
            containerRegistry.RegisterForNavigation<OfferInitialPage>();
            containerRegistry.RegisterForNavigation<OffersPage>();
            containerRegistry.RegisterForNavigation<OfferDetailsPage>();
            containerRegistry.RegisterForNavigation<OrderPage>();
            containerRegistry.RegisterForNavigation<OrderSummaryPage, OrderSummaryViewModel>("OrderSummary");
            containerRegistry.RegisterForNavigation<OfferDeliveryLocationPage, OfferDeliveryLocationViewModel>();
            containerRegistry.RegisterForNavigation<OffersPastOrdersPage>();
        }
    }
}
