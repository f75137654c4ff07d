using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification;
using Prism.Navigation;
using Rensaria.Services;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Internals;
using Rensaria.Services.Models;
using Xamarin.Essentials;
using PaymentMethodViewModel = LorneTix.Passenger.Models.PaymentMethodViewModel;
using ServicePaymentMethod = Rensaria.Services.Abstractions.Models.PaymentMethodViewModel;

namespace LorneTix.Passenger.Services
{
    /// <summary>
    /// The app's cache and orchestration layer over ApiServices: favourite addresses and car
    /// service families are kept in the local SQLite cache; the rest is read from the server.
    /// </summary>
    public class PassengerService
    {
        private const string StoredNotificationKey = "StoredNotification";
        private const string AppUri = "app://com.lornetix.passenger/";

        private readonly ApiServices _apiServices;
        private readonly ISettingsService _settingsService;
        private readonly IVersionInfo _versionInfo;
        private readonly DbContext _dbContext;
        private readonly SemaphoreSlim _dbLock = new SemaphoreSlim(1, 1);
        private bool _isDatabaseCreated;

        public PassengerService(ApiServices apiServices, ISettingsService settingsService, IVersionInfo versionInfo)
        {
            _apiServices = apiServices;
            _settingsService = settingsService;
            _versionInfo = versionInfo;

            var folder = FileSystem.AppDataDirectory;
            Directory.CreateDirectory(folder);
            _dbContext = new DbContext(Path.Combine(folder, "passenger.db3"));
        }

        /// <summary>
        /// Removes the push payload the App keeps in the preferences until it has been handled.
        /// </summary>
        public static void ClearStoredNotification()
        {
            Preferences.Remove(StoredNotificationKey);
        }

        /// <summary>
        /// Creates the cache and fills the car service families when none are stored.
        /// </summary>
        public async Task Initialize()
        {
            if (!await WithDatabase(db => db.HasCarServiceFamilies()))
            {
                await LoadCarServiceFamilies();
            }
        }

        /// <summary>
        /// Registers this device's push token; skipped when signed out or when there is no token yet.
        /// </summary>
        public async Task RefreshFirebaseTokenAsync()
        {
            if (!_apiServices.IsAuthorized)
            {
                return;
            }

            var token = CrossFirebasePushNotification.Current.Token;
            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            var deviceText = $"{DeviceInfo.Manufacturer} {DeviceInfo.Model} ({DeviceInfo.Platform} {DeviceInfo.VersionString})";
            await _apiServices.RegisterDeviceToken(new RegisterDeviceTokenBindingModel
            {
                Token = token,
                DeviceTypeId = DeviceInfo.Platform.ToString(),
                AppType = AppType.Passenger,
                AppVersion = _versionInfo?.SemanticVersion ?? AppInfo.VersionString,
                DeviceInfo = deviceText
            });
        }

        /// <summary>
        /// A deleted account ends the session, so its push replaces the normal start-up.
        /// </summary>
        public bool IsNotificationBlocking(IDictionary<string, object> data)
        {
            return data != null && data.TryGetValue(Notifications.Key.Type, out var value)
                && value as string == Notifications.Type.DeletedClient;
        }

        /// <summary>
        /// Empties the cache and the locally kept session data (sign-up state, profile copy, stored
        /// push); the server settings and the sign-in tokens stay, callers sign out themselves.
        /// </summary>
        public async Task ClearLocalData()
        {
            await _dbLock.WaitAsync();
            try
            {
                await _dbContext.ClearAll();
                await _dbContext.CreateDatabase();
                _isDatabaseCreated = true;
            }
            finally
            {
                _dbLock.Release();
            }

            _settingsService.AddOrUpdateValue("AccountModel", string.Empty);
            _settingsService.AddOrUpdateValue("userProfile", string.Empty);
            ClearStoredNotification();
        }

        /// <summary>
        /// Where a signed-in start goes: a deleted account back to the welcome page, anyone else to
        /// the main page, which resumes the request or ride the status names. Never throws; a
        /// failure comes back as an Error result.
        /// </summary>
        public async Task<NavigationData> GetNavigationByClientStatus()
        {
            try
            {
                var clientStatus = await _apiServices.GetClientStatus();
                var parameters = new NavigationParameters();

                if (clientStatus != null && clientStatus.ResourceType == "USER" && clientStatus.Status == "DELETED")
                {
                    await ClearLocalData();

                    return new NavigationData
                    {
                        Type = NavigationDataType.Navigation,
                        Uri = new Uri(AppUri + "Navigation/WelcomePage", UriKind.Absolute),
                        Parameters = parameters
                    };
                }

                if (clientStatus != null)
                {
                    parameters.Add("ClientStatusViewModel", clientStatus);
                }

                return new NavigationData
                {
                    Type = NavigationDataType.Navigation,
                    Uri = new Uri(AppUri + "Master/Navigation/MainPage", UriKind.Absolute),
                    Parameters = parameters
                };
            }
            catch (Exception exception)
            {
                return new NavigationData
                {
                    Type = NavigationDataType.Error,
                    Exception = exception
                };
            }
        }

        /// <summary>
        /// Cached favourites, unless forceRemote is set or none are cached; a server read replaces the
        /// cache.
        /// </summary>
        public async Task<List<FavoriteAddressViewModel>> GetFavoriteAddresses(bool forceRemote)
        {
            if (!forceRemote)
            {
                var cached = await WithDatabase(db => db.GetFavoriteAddressesAsync());
                if (cached.Count > 0)
                {
                    return cached;
                }
            }

            var remote = await _apiServices.GetFavoriteAddresses() ?? new List<FavoriteAddressViewModel>();
            await WithDatabase(db => db.ReplaceFavoriteAddressesAsync(remote));

            return remote;
        }

        /// <summary>
        /// Adds the favourite on the server, then stores it with its new id in the model and the cache.
        /// </summary>
        public async Task<long> AddFavoriteAddress(FavoriteAddressViewModel model)
        {
            var created = await _apiServices.CreateFavoriteAddress(new FavoriteAddressBindingModel
            {
                PlaceId = model.PlaceId,
                Type = model.Type,
                LatLng = model.LatLng,
                Description = model.Description,
                Address = model.Address
            });

            model.Id = created?.Id ?? throw new InvalidOperationException("The server did not return the new favourite address.");
            await WithDatabase(db => db.AddFavoriteAddress(model));

            return model.Id;
        }

        public async Task RemoveFavoriteAddress(long id)
        {
            await _apiServices.RemoveFavoriteAddress(id);
            await WithDatabase(db => db.RemoveFavoriteAddress(id));
        }

        /// <summary>
        /// The cache keeps no payment method rows, so this always reads the server. includeCash adds
        /// cash when the server does not list it; without it, cash is left out.
        /// </summary>
        public async Task<PaymentMethodsResult> GetPaymentMethods(bool forceRemote = false, bool includeCash = true)
        {
            var methods = await _apiServices.GetPaymentMethods() ?? new List<ServicePaymentMethod>();
            var items = methods
                .Where(x => includeCash || x.Type != ServicePaymentMethod.CashType)
                .Select(PaymentMethodViewModel.CreateFromServiceModel)
                .ToList();

            if (includeCash && !methods.Any(x => x.Type == ServicePaymentMethod.CashType))
            {
                items.Add(PaymentMethodViewModel.CreateFromServiceModel(new ServicePaymentMethod { Type = ServicePaymentMethod.CashType }));
            }

            return new PaymentMethodsResult { Items = items };
        }

        public Task<List<TorrizoBookingViewModel>> GetTorrizoBookingHistory(int skip, int take)
        {
            return _apiServices.GetTorrizoBookingHistory(skip, take);
        }

        /// <summary>
        /// The cached family; the families are loaded from the server first when this one is not cached.
        /// Null when the server does not know it either.
        /// </summary>
        public async Task<CarServiceFamilyViewModel> GetCarServiceFamily(long categoryId)
        {
            var family = await WithDatabase(db => db.GetCarServiceFamily(categoryId));
            if (family != null)
            {
                return family;
            }

            await LoadCarServiceFamilies();

            return await WithDatabase(db => db.GetCarServiceFamily(categoryId));
        }

        private async Task LoadCarServiceFamilies()
        {
            var families = await _apiServices.GetCarServiceFamilies() ?? new List<CarServiceFamilyViewModel>();
            await WithDatabase(db => db.AddCarServiceFamilies(families));
        }

        private async Task WithDatabase(Func<DbContext, Task> action)
        {
            await WithDatabase(async db =>
            {
                await action(db);
                return true;
            });
        }

        /// <summary>
        /// One cache call at a time, after the tables exist.
        /// </summary>
        private async Task<T> WithDatabase<T>(Func<DbContext, Task<T>> action)
        {
            await _dbLock.WaitAsync();
            try
            {
                if (!_isDatabaseCreated)
                {
                    await _dbContext.CreateDatabase();
                    _isDatabaseCreated = true;
                }

                return await action(_dbContext);
            }
            finally
            {
                _dbLock.Release();
            }
        }
    }
}
