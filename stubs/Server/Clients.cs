// Stand-in for the backend's passenger routes of the home screen: the client's status, the car
// families, the drivers near a position (data/users.json seeds them), recent rides, favourite
// addresses, well-known places (data/pois.json), the last known location and the device token
// that pushes go to.
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Internals;
using Rensaria.Services.Models;

partial class Backend
{
    /// <summary>How far from a position drivers are looked for, in metres.</summary>
    const double DriverSearchRadius = 20000;
    /// <summary>The average speed the pickup estimates assume, in metres per second.</summary>
    const double CitySpeed = 25 / 3.6;

    public static double Distance(double lat1, double lng1, double lat2, double lng2)
    {
        double Radians(double degrees) => degrees * Math.PI / 180;
        var a = Math.Pow(Math.Sin(Radians(lat2 - lat1) / 2), 2)
                + Math.Cos(Radians(lat1)) * Math.Cos(Radians(lat2)) * Math.Pow(Math.Sin(Radians(lng2 - lng1) / 2), 2);
        return 2 * 6371000 * Math.Asin(Math.Sqrt(a));
    }

    public IEnumerable<User> Drivers => Users.Where(u => u.Driver != null && !u.Deleted);

    public void MapClients(WebApplication app)
    {
        var families = Load<List<CarServiceFamilyViewModel>>("families.json");
        var client = Authorized(app, "/api/Client");
        client.MapGet("GetClientStatus", (HttpContext context) =>
        {
            var user = Caller(context);
            return Json(user.Deleted
                ? new ClientStatusViewModel { ResourceType = "USER", Status = "DELETED", JsonData = "" }
                : user.Status ?? new ClientStatusViewModel { ResourceType = "", Status = "", JsonData = "" });
        });
        client.MapGet("GetCarServiceFamilies", () => Json(families));
        client.MapPost("FindNearestTorrizoDriverPositions", async (HttpRequest request) =>
        {
            var model = await Read<DriverQuery>(request);
            return Json(Drivers
                .Where(d => d.Driver.Available && !Busy(d) && (model.TorrizoCategoryId == 0 || d.Driver.CategoryId == model.TorrizoCategoryId))
                .Select(d => (Driver: d, Metres: Distance(model.Position.Lat, model.Position.Lng, d.Driver.Lat, d.Driver.Lng)))
                .Where(d => d.Metres <= DriverSearchRadius)
                .OrderBy(d => d.Metres)
                .Select(d => new TorrizoDriverInfoViewModel
                {
                    DriverId = d.Driver.Driver.DriverId, DriverName = d.Driver.Profile.FirstName, CategoryId = d.Driver.Driver.CategoryId,
                    CategoryDescription = families.FirstOrDefault(f => f.Id == d.Driver.Driver.CategoryId)?.Description,
                    LatLng = new LatLng { Lat = d.Driver.Driver.Lat, Lng = d.Driver.Driver.Lng },
                    BearingInfo = d.Driver.Driver.Bearing.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    TorrizoCategoryPromotions = d.Driver.Driver.Promotions.Prepend(d.Driver.Driver.CategoryId)
                        .Select(c => new TorrizoCategoryPromotionViewModel { RequestedId = c, Active = true }).ToList(),
                    EstimatedTimeToPickup = Math.Round(d.Metres / CitySpeed)
                }));
        });
        client.MapGet("GetTorrizoBookingRecentHistory", (HttpContext context, int skipCount, int takeCount) =>
            Json(Caller(context).History.AsEnumerable().Reverse().Skip(skipCount).Take(takeCount)));
        client.MapGet("GetFavoriteAddresses", (HttpContext context) => Json(Caller(context).Favourites));
        client.MapPost("CreateFavoriteAddress", async (HttpContext context) =>
        {
            var model = await Read<FavoriteAddressBindingModel>(context.Request);
            var favourites = Caller(context).Favourites;
            var favourite = new FavoriteAddressViewModel
            {
                Id = favourites.Select(f => f.Id).DefaultIfEmpty().Max() + 1, PlaceId = model.PlaceId, Type = model.Type,
                LatLng = model.LatLng, Description = model.Description, Address = model.Address
            };
            favourites.Add(favourite);
            return Json(favourite);
        });
        client.MapPost("RemoveFavoriteAddress", (HttpContext context, long id) =>
            Caller(context).Favourites.RemoveAll(f => f.Id == id) > 0 ? Results.Ok() : BadRequest("No such favourite address."));
        client.MapPost("GetWellKnownLocations", async (HttpRequest request) =>
        {
            var position = await Read<LatLng>(request);
            return Json(Load<List<WellKnownLocationViewModel>>("pois.json")
                .Where(p => Distance(position.Lat, position.Lng, p.Position.Lat, p.Position.Lng) <= 100000)
                .OrderBy(p => p.Order));
        });
        client.MapPost("UpdateLastKnownLocation", async (HttpContext context) =>
        {
            Caller(context).Position = (await Read<UpdateLastKnownLocationBindingModel>(context.Request)).Position;
            return Results.Ok();
        });

        Authorized(app, "/api/Messaging").MapPost("RegisterDeviceToken", async (HttpContext context) =>
        {
            var model = await Read<RegisterDeviceTokenBindingModel>(context.Request);
            Users.Where(u => u.DeviceToken == model.Token).ToList().ForEach(u => u.DeviceToken = null);
            Caller(context).DeviceToken = model.Token;
            return Results.Ok();
        });
    }
}

partial class User
{
    public DriverState Driver { get; set; }
    /// <summary>The ride or request the client is in; null when idle.</summary>
    public ClientStatusViewModel Status { get; set; }
    public List<TorrizoBookingViewModel> History { get; set; } = new List<TorrizoBookingViewModel>();
    public List<FavoriteAddressViewModel> Favourites { get; set; } = new List<FavoriteAddressViewModel>();
    public LatLng Position { get; set; }
}

/// <summary>The body of FindNearestTorrizoDriverPositions.</summary>
class DriverQuery
{
    public LatLng Position { get; set; }
    public long TorrizoCategoryId { get; set; }
}

class DriverState
{
    public long DriverId { get; set; }
    public long CategoryId { get; set; }
    public string Car { get; set; }
    public string RegistrationNo { get; set; }
    public double Lat { get; set; }
    public double Lng { get; set; }
    public double Bearing { get; set; }
    public bool Available { get; set; }
    /// <summary>The other categories whose requests this driver may take, in a better car.</summary>
    public List<long> Promotions { get; set; } = new List<long>();
}
