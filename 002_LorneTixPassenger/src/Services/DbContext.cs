/*
 * Keeps a local SQLite copy of favorite addresses, car service families, rides and payment
 * methods, all through one async connection opened on the given file path. CreateDatabase has to
 * run before the query methods, and after ClearAll drops the four tables it has to run again
 * before they are used. Favorite addresses and car service families are converted between row
 * classes and view models by static mapping methods. The view model Id is stored as RemoteId,
 * while the row's own Id is a local auto-increment key that never reaches the view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using Xamarin.Forms;
using Rensaria.Services.Internals;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Models;

namespace LorneTix.Passenger.Services
{
    public class DbContext
    {
        /// <summary>
        /// The only state in this class; every table operation below goes through this one
        /// connection.
        /// </summary>
        private readonly SQLiteAsyncConnection _dbConnection;

        public DbContext(string filepath)
        {
            _dbConnection = new SQLiteAsyncConnection(filepath);
        }

        /// <summary>
        /// Creates each table from its row class. An existing table is left in place, so calling
        /// this on every start keeps saved rows.
        /// </summary>
        public async Task CreateDatabase()
        {
            await _dbConnection.CreateTableAsync<MyRideEntity>();
            await _dbConnection.CreateTableAsync<PaymentMethodEntity>();
            await _dbConnection.CreateTableAsync<FavoriteAddressEntity>();
            await _dbConnection.CreateTableAsync<CarServiceFamilyEntity>();
        }

        /// <summary>
        /// Drops the tables rather than emptying them, so any method that touches a table fails
        /// until CreateDatabase recreates it.
        /// </summary>
        public async Task ClearAll()
        {
            await _dbConnection.DropTableAsync<MyRideEntity>();
            await _dbConnection.DropTableAsync<PaymentMethodEntity>();
            await _dbConnection.DropTableAsync<FavoriteAddressEntity>();
            await _dbConnection.DropTableAsync<CarServiceFamilyEntity>();
        }

        // Favorite Address Entity

        public async Task<List<FavoriteAddressViewModel>> GetFavoriteAddressesAsync()
        {
            // Reads every row and maps each one. An empty table gives an empty list, and each view
            // model's Id is the row's RemoteId, not its local key.
            var entities = await _dbConnection.Table<FavoriteAddressEntity>().ToListAsync();
            return entities.Select(FavoriteAddressEntity.ToViewModel).ToList();
        }

        /// <summary>
        /// Replaces the whole set by deleting all rows first and then inserting the new list. These
        /// are two separate calls. If the insert throws, for example on a null list or on an item
        /// whose LatLng is null (FromViewModel reads it), the table is left empty. Each inserted
        /// row gets a new local Id.
        /// </summary>
        public async Task ReplaceFavoriteAddressesAsync(List<FavoriteAddressViewModel> data)
        {
            await _dbConnection.DeleteAllAsync<FavoriteAddressEntity>();
            await _dbConnection.InsertAllAsync(data.Select(FavoriteAddressEntity.FromViewModel));
        }

        /// <summary>
        /// Inserts one row without looking for an existing RemoteId. The task is returned
        /// unawaited, so the caller sees a failed insert only by awaiting it.
        /// </summary>
        public Task AddFavoriteAddress(FavoriteAddressViewModel model)
        {
            return _dbConnection.InsertAsync(FavoriteAddressEntity.FromViewModel(model));
        }

        /// <summary>
        /// Looks up the matching rows, then deletes each one by its local primary key, one call per
        /// row. When nothing matches, nothing is deleted.
        /// </summary>
        public async Task RemoveFavoriteAddress(long remoteId)
        {
            // Every row with this RemoteId goes, including the duplicates AddFavoriteAddress can
            // produce.
            foreach (var favoriteAddressEntity in await _dbConnection.Table<FavoriteAddressEntity>().Where(x => x.RemoteId == remoteId).ToListAsync())
                await _dbConnection.DeleteAsync<FavoriteAddressEntity>(favoriteAddressEntity.Id);
        }

        // Car Service Family Entity

        public async Task<bool> HasCarServiceFamilies()
        {
            // Counts rows in SQL instead of loading them; the result is true once any row exists.
            return await _dbConnection.Table<CarServiceFamilyEntity>().CountAsync() > 0;
        }

        public async Task<CarServiceFamilyViewModel> GetCarServiceFamily(long remoteId)
        {
            // Fetches every row with this RemoteId. SingleOrDefault then gives null for no match
            // and throws InvalidOperationException for two or more. AddCarServiceFamilies keeps
            // ids unique only if the list it is given has no repeated Id.
            var entities = await _dbConnection.Table<CarServiceFamilyEntity>().Where(x => x.RemoteId == remoteId).ToListAsync();
            return entities.Select(CarServiceFamilyEntity.ToViewModel).SingleOrDefault();
        }

        /// <summary>
        /// Despite its name, this replaces the table: all rows are deleted before the new ones go
        /// in. Passing families with Ids 1 and 2 after a set with 1, 2 and 3 leaves only 1 and 2.
        /// As with favorite addresses, a failed insert leaves the table empty.
        /// </summary>
        public async Task AddCarServiceFamilies(IEnumerable<CarServiceFamilyViewModel> data)
        {
            await _dbConnection.DeleteAllAsync<CarServiceFamilyEntity>();
            await _dbConnection.InsertAllAsync(data.Select(CarServiceFamilyEntity.FromViewModel));
        }

        // Payment Method Entity

        public async Task<bool> HasPaymentMethods()
        {
            // Uses the same row-count check as for car service families. This class defines no
            // other read or write of payment methods.
            return await _dbConnection.Table<PaymentMethodEntity>().CountAsync() > 0;
        }

        /// <summary>
        /// Row form of a favorite address; the view model's LatLng is flattened into the Latitude
        /// and Longitude columns.
        /// </summary>
        [Table("FavoriteAddresses")]
        public class FavoriteAddressEntity
        {
            /// <summary>
            /// Local key assigned by SQLite on insert. Replacing or re-adding rows gives new
            /// values, so only RemoteId identifies an address across calls.
            /// </summary>
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }

            public long RemoteId { get; set; }

            public string PlaceId { get; set; }

            public FavoriteAddressType Type { get; set; }

            public double Latitude { get; set; }

            public double Longitude { get; set; }

            public string Description { get; set; }

            public string Address { get; set; }

            /// <summary>
            /// Copies RemoteId into the view model's Id and rebuilds LatLng from the two columns;
            /// the local Id is dropped.
            /// </summary>
            public static FavoriteAddressViewModel ToViewModel(FavoriteAddressEntity entity)
            {
                return new FavoriteAddressViewModel
                {
                    Id = entity.RemoteId,
                    PlaceId = entity.PlaceId,
                    Type = entity.Type,
                    LatLng = new LatLng
                    {
                        Lat = entity.Latitude,
                        Lng = entity.Longitude
                    },
                    Description = entity.Description,
                    Address = entity.Address
                };
            }

            /// <summary>
            /// Id is left unset here and SQLite assigns it on insert. A null LatLng throws
            /// NullReferenceException at this point.
            /// </summary>
            public static FavoriteAddressEntity FromViewModel(FavoriteAddressViewModel viewModel)
            {
                return new FavoriteAddressEntity
                {
                    RemoteId = viewModel.Id,
                    PlaceId = viewModel.PlaceId,
                    Type = viewModel.Type,
                    Latitude = viewModel.LatLng.Lat,
                    Longitude = viewModel.LatLng.Lng,
                    Description = viewModel.Description,
                    Address = viewModel.Address
                };
            }
        }

        /// <summary>
        /// Ride row; no method of this class reads or writes it beyond creating and dropping its
        /// table.
        /// </summary>
        [Table("MyRides")]
        public class MyRideEntity
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }

            public long RemoteId { get; set; }

            public TorrizoBookingStatus Status { get; set; }

            public string RideImageLowUrl { get; set; }

            public string RideImageHighUrl { get; set; }

            public string DriverName { get; set; }

            public string DriverImageUrl { get; set; }

            public string Price { get; set; }

            public string DriverCarType { get; set; }

            public string PickupAddress { get; set; }

            public string DropoffAddress { get; set; }

            public DateTime? DropoffDateTime { get; set; }

            /// <summary>
            /// Read-only alias of DropoffDateTime; it holds no value of its own.
            /// </summary>
            public DateTime? DateTime => DropoffDateTime;

            public string PaymentMethod { get; set; }
        }

        /// <summary>
        /// Row form of a car service family, mapped one to one with its view model except for the
        /// local Id.
        /// </summary>
        [Table("CarServiceFamilies")]
        public class CarServiceFamilyEntity
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }

            public long RemoteId { get; set; }

            public string Name { get; set; }

            public string Description { get; set; }

            public string SubDescription { get; set; }

            public int MaxLuggages { get; set; }

            public int MaxPassengers { get; set; }

            public static CarServiceFamilyViewModel ToViewModel(CarServiceFamilyEntity entity)
            {
                return new CarServiceFamilyViewModel
                {
                    Id = entity.RemoteId,
                    Name = entity.Name,
                    Description = entity.Description,
                    SubDescription = entity.SubDescription,
                    MaxLuggages = entity.MaxLuggages,
                    MaxPassengers = entity.MaxPassengers
                };
            }

            public static CarServiceFamilyEntity FromViewModel(CarServiceFamilyViewModel viewModel)
            {
                return new CarServiceFamilyEntity
                {
                    RemoteId = viewModel.Id,
                    Name = viewModel.Name,
                    Description = viewModel.Description,
                    SubDescription = viewModel.SubDescription,
                    MaxLuggages = viewModel.MaxLuggages,
                    MaxPassengers = viewModel.MaxPassengers
                };
            }
        }

        /// <summary>
        /// Payment method row. Its details are held as JSON text in the two *InfoJson columns, and
        /// this class neither parses nor maps them.
        /// </summary>
        [Table("PaymentMethods")]
        public class PaymentMethodEntity
        {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }

            public string Type { get; set; }

            public string CardInfoJson { get; set; }

            public string PayPalInfoJson { get; set; }
        }
    }
}
