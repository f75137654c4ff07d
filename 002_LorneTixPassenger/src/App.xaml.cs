/*
 * Sets up the passenger app's container and start-up, and routes push notifications. RegisterTypes
 * fills the container before OnInitialized runs. OnInitialized then subscribes to the Firebase
 * push plugin's token and notification events and opens InitializePage. Received and opened
 * notifications both go through HandleNotificationAsync, which stores the payload and walks the
 * visible page tree through Pages. It then gives the payload to the top page's view model, to the
 * home screen's, or to a fresh start from InitializePage.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorneTix.Passenger.Interfaces;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels;
using LorneTix.Passenger.ViewModels.Offers;
using LorneTix.Passenger.ViewModels.Registration;
using LorneTix.Passenger.Views;
using LorneTix.Passenger.Views.Offers;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using Plugin.FirebasePushNotification.Abstractions;
using Prism.Ioc;
using Prism.Navigation;
using Rensaria.Services;
using Rensaria.Services.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace LorneTix.Passenger
{
    /// <summary>
    /// The application: registers the services and pages, then opens the start-up page, and
    /// hands each push notification to the page that handles it.
    /// </summary>
    public partial class App : IFirebasePushNotificationAware
    {
        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }

        /// <summary>
        /// The push handlers are attached before the first navigation, so they are already in place
        /// while no page exists. A notification at that moment finds no pages in Pages and takes
        /// the InitializePage branch.
        /// </summary>
        protected override async void OnInitialized()
        {
            InitializeComponent();

            // The token carried by the event reaches OnTokenRefresh, which does not forward it;
            // the refresh goes through the container's PassengerService.
            CrossFirebasePushNotification.Current.OnTokenRefresh += async (s, e) => await OnTokenRefresh(e.Token);
            CrossFirebasePushNotification.Current.OnNotificationReceived += async (s, e) => await OnNotificationReceived(e);
            CrossFirebasePushNotification.Current.OnNotificationOpened += async (s, e) => await OnNotificationOpened(e);

            await NavigationService.NavigateToInitializePageAsync();
        }

        /// <summary>
        /// PassengerService is registered as a singleton, so each resolve here and in
        /// HandleNotificationAsync returns the same instance.
        /// </summary>
        public Task OnTokenRefresh(string token) => Container.Resolve<PassengerService>().RefreshFirebaseTokenAsync();

        public Task OnNotificationReceived(FirebasePushNotificationDataEventArgs args) => HandleNotificationAsync(args.Data);

        public Task OnNotificationOpened(FirebasePushNotificationResponseEventArgs args) => HandleNotificationAsync(args.Data);

        /// <summary>
        /// The payload is kept in the preferences until a page has handled it. A blocking one
        /// restarts from InitializePage; otherwise the page on screen takes it if it can, else the
        /// home screen under it; with no home screen the start-up page restores the state.
        /// </summary>
        private Task HandleNotificationAsync(IDictionary<string, object> data)
        {
            // Written before switching to the main thread, so the payload is stored even when the
            // handling below restarts navigation.
            Preferences.Set("StoredNotification", JsonConvert.SerializeObject(data));
            // Runs on the UI thread because it reads MainPage's page tree and may navigate.
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                var pages = Pages(MainPage).ToList();
                // Only the top page's view model is asked; a BindingContext that does not
                // implement INotificationProcessor gives null here.
                var processor = pages.LastOrDefault()?.BindingContext as INotificationProcessor;
                // The first MainPage in the tree, which within a stack is the one nearest the
                // root.
                var home = pages.OfType<MainPage>().FirstOrDefault()?.BindingContext as INotificationProcessor;
                // The top page takes the payload only if the payload is not blocking and that
                // page's CanProcess agrees. For example, a non-blocking payload refused by the top
                // page falls through to the home screen.
                if (!Container.Resolve<PassengerService>().IsNotificationBlocking(data) && processor != null && await processor.CanProcess(data))
                {
                    await processor.ProcessNotification(data);
                }
                else if (!Container.Resolve<PassengerService>().IsNotificationBlocking(data) && home != null)
                {
                    await home.ProcessNotification(data);
                }
                else
                {
                    // An absolute URI makes Prism replace the whole navigation stack; the payload
                    // travels as a navigation parameter under this key.
                    await NavigationService.NavigateAsync("app://com.lornetix.passenger/InitializePage",
                        new NavigationParameters { { "FirebasePushNotificationDataEventArgs", data } });
                }
            });
        }

        /// <summary>The pages on screen, from the root to the one on top.</summary>
        private static IEnumerable<Page> Pages(Page page)
        {
            // For example, a master-detail whose Detail is a NavigationPage holding MainPage then
            // ReceiptPage, with one modal page, yields MainPage, ReceiptPage and the modal page.
            // The master side is never included.
            switch (page)
            {
                case Xamarin.Forms.MasterDetailPage masterDetail:
                    return Pages(masterDetail.Detail);
                case NavigationPage navigation:
                    // Stacked pages are expanded recursively and modal pages are appended as they
                    // are, so the last element is the topmost modal page when one exists.
                    return navigation.Navigation.NavigationStack.SelectMany(Pages).Concat(navigation.Navigation.ModalStack);
                case null:
                    return Enumerable.Empty<Page>();
                default:
                    return new[] { page };
            }
        }

        /// <summary>
        /// Prism calls this before OnInitialized, so everything resolved there and in the
        /// notification handlers comes from these registrations.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            var settings = new SettingsService();
            // One ApiServices object backs every API interface below, so they all share that
            // object and its settings.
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
            // The maps service reads its base address and keys from settings, falling back to the
            // given defaults when a key is not stored.
            containerRegistry.RegisterInstance<IGoogleMapsService>(new GoogleMapsService(
                settings.GetValueOrDefault("GoogleMapsUrl", "https://maps.googleapis.com/maps"),
                settings.GetValueOrDefault("GoogleMapsKey", string.Empty),
                settings.GetValueOrDefault("GooglePlacesKey", string.Empty),
                settings.GetValueOrDefault("GoogleGeocodeKey", string.Empty)));
            containerRegistry.RegisterSingleton<PassengerService>();

            // Pages given a name here are navigated to by that name instead of their class name.
            // Those without a view model type get theirs through Prism's naming convention.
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
            // HandleNotificationAsync finds the home screen by this page type, so its view model
            // is the fallback processor when it implements INotificationProcessor.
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
            // Registered under the key OrderSummary, so navigation must use that name rather than
            // the class name.
            containerRegistry.RegisterForNavigation<OrderSummaryPage, OrderSummaryViewModel>("OrderSummary");
            containerRegistry.RegisterForNavigation<OfferDeliveryLocationPage, OfferDeliveryLocationViewModel>();
        }
    }
}
