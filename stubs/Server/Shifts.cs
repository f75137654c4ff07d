// Stand-in for the backend's driver routes beside the ride itself (/api/TorrizoDriver/…): the
// driver's shift in one of the cars data/drivers.json gives each driver (begin, car inspections
// with their pictures, hours online, end with the shift's figures), the rides booked for later
// (offered, assigned, started), the trip and route data the driver uploads, the passenger data
// the driver collects, job issues, the driver app's version and settings, the pricing data of the
// fleet location, and the matching radius that dispatch offers the driver requests within.
using System.Globalization;
using Newtonsoft.Json.Linq;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Internals;
using Rensaria.Services.Models;

partial class Backend
{
    static readonly string[] InspectionTags = { "Front", "Back", "LeftSide", "RightSide" };
    DriverApp _driverApp;
    readonly List<Shift> _shifts = new List<Shift>();
    readonly List<Inspection> _inspections = new List<Inspection>();
    readonly Dictionary<Ride, Trip> _trips = new Dictionary<Ride, Trip>();

    DriverApp DriverApp => _driverApp ??= Load<DriverApp>("drivers.json");

    /// <summary>The driver-only routes: 401 without a user, 403 for a user who is not a driver.</summary>
    RouteGroupBuilder DriverRoutes(WebApplication app) => Authorized(app, "/api/TorrizoDriver").AddEndpointFilter(async (context, next) =>
        Caller(context.HttpContext).Driver == null ? Results.StatusCode(403) : await next(context));

    /// <summary>The radius dispatch offers the driver requests within: the driver's own, or the largest allowed.</summary>
    static int MatchingRadius(User driver) => driver.MatchingRadius ?? (int)DriverSearchRadius;

    /// <summary>Whether dispatch may offer the ride to the driver, whose position is the given metres from its pickup.</summary>
    static bool Matches(User driver, Ride ride, double metres) =>
        metres <= MatchingRadius(driver) && (!ride.BookLater || driver.AssignBookLaterRides);

    /// <summary>Takes back the driver's offers that no longer match, then offers what waits for a driver.</summary>
    void Reconsider(User driver)
    {
        var position = new LatLng { Lat = driver.Driver.Lat, Lng = driver.Driver.Lng };
        Rides.Where(r => r.OfferedTo == driver && !Matches(driver, r, Metres(r.Pickup.Geography, position))).ToList().ForEach(Withdraw);
        OfferWaiting();
    }

    /// <summary>Between accepting a ride (or starting it, if booked for later) and dropping off, as its driver or its passenger.</summary>
    bool OnRide(User user) => Rides.Any(r => (r.Driver == user || r.Passenger == user)
        && r.Status >= TorrizoBookingStatus.Started && r.Status <= TorrizoBookingStatus.OnRide);

    Ride DriverRide(HttpContext context, long bookingId)
    {
        var driver = Caller(context);
        return Rides.FirstOrDefault(r => r.Driver == driver && r.BookingId == bookingId);
    }

    List<TorrizoDriverTaskViewModel> Tasks(User driver) =>
        DriverApp.Tasks.GetValueOrDefault(driver.Driver.DriverId) ?? new List<TorrizoDriverTaskViewModel>();

    Shift RunningShift(User driver) => _shifts.FirstOrDefault(s => s.Driver == driver && s.Ended == null);

    static TimeSpan Online(Shift shift) => TimeSpan.FromSeconds(Math.Floor(((shift.Ended ?? DateTime.UtcNow) - shift.Began).TotalSeconds));

    /// <summary>The task with its state: pending until a shift begins in it, then started or ended, with that shift's inspection.</summary>
    TorrizoDriverTaskViewModel TaskView(TorrizoDriverTaskViewModel task)
    {
        var shift = _shifts.LastOrDefault(s => s.Task == task);
        task.TorrizoTaskStatus = shift == null ? TorrizoTaskStatus.Pending
            : shift.Ended == null ? TorrizoTaskStatus.Started
            : TorrizoTaskStatus.Ended;
        task.CarInspectionId = (shift?.End ?? shift?.Begin)?.View.Id;
        task.CarServiceFamilyDescription = Family(task.CarServiceFamilyId)?.Description;
        return task;
    }

    /// <summary>A new inspection of the task's car, starting from its last kilometre reading.</summary>
    Inspection Inspect(TorrizoDriverTaskViewModel task, CarInspectionType type)
    {
        var inspection = new Inspection
        {
            Task = task, PreviousKilometers = task.Kilometers,
            View = new CarInspectionViewModel { Id = NextId(), TorrizoTaskId = task.TorrizoTaskId, InspectionType = type }
        };
        _inspections.Add(inspection);
        return inspection;
    }

    Inspection InspectionOf(User driver, long id) =>
        _inspections.FirstOrDefault(i => i.View.Id == id && Tasks(driver).Contains(i.Task));

    Trip TripOf(Ride ride) => _trips.TryGetValue(ride, out var trip) ? trip : _trips[ride] = new Trip();

    /// <summary>The metres the ride covered: along its uploaded route, else through its trip positions, else straight.</summary>
    double Driven(Ride ride)
    {
        var trip = _trips.GetValueOrDefault(ride);
        var points = trip?.Points != null ? Decode(trip.Points)
            : trip?.Positions.Count > 1 ? trip.Positions.Select(p => new LatLng { Lat = p.Latitude, Lng = p.Longitude }).ToList()
            : new List<LatLng> { ride.Pickup.Geography, ride.Dropoff.Geography };
        return points.Zip(points.Skip(1), Metres).Sum();
    }

    /// <summary>The points of a Google encoded polyline, or null if the text is not one.</summary>
    static List<LatLng> Decode(string text)
    {
        var points = new List<LatLng>();
        var index = 0;
        long lat = 0, lng = 0;
        long Next()
        {
            long result = 0;
            int shift = 0, chunk;
            do
            {
                chunk = index < text.Length ? text[index++] - 63 : -1;
                if (chunk < 0 || chunk > 63)
                {
                    throw new FormatException();
                }
                result |= (long)(chunk & 0x1f) << shift;
                shift += 5;
            }
            while (chunk >= 0x20);
            return (result & 1) != 0 ? ~(result >> 1) : result >> 1;
        }
        try
        {
            while (index < text.Length)
            {
                lat += Next();
                lng += Next();
                points.Add(new LatLng { Lat = lat / 1e5, Lng = lng / 1e5 });
            }
        }
        catch (FormatException)
        {
            return null;
        }
        return points;
    }

    public void MapShifts(WebApplication app)
    {
        var drivers = DriverRoutes(app);

        drivers.MapGet("GetAvailableShiftCars", (HttpContext context) => Json(Tasks(Caller(context)).Select(TaskView)));
        drivers.MapPost("BeginShift", (HttpContext context, long torrizoTaskId) =>
        {
            var driver = Caller(context);
            var task = Tasks(driver).FirstOrDefault(t => t.TorrizoTaskId == torrizoTaskId);
            if (task == null)
            {
                return BadRequest("No such task.");
            }
            if (RunningShift(driver) != null || OnRide(driver))
            {
                return Business("INVALID_STATUS", "A shift or a ride is already running.");
            }
            var inspection = Inspect(task, CarInspectionType.BeginShift);
            _shifts.Add(new Shift { Task = task, Driver = driver, Began = DateTime.UtcNow, Begin = inspection });
            (driver.Driver.Car, driver.Driver.RegistrationNo, driver.Driver.CategoryId) =
                (task.CarDisplay, task.CarRegistrationNumber, task.CarServiceFamilyId);
            return Json(inspection.View.Id);
        });
        drivers.MapPost("UpdateInspection", async (HttpContext context) =>
        {
            var model = await Read<CarInspectionBindingModel>(context.Request);
            var inspection = InspectionOf(Caller(context), model.CarInspectionId);
            if (inspection == null)
            {
                return BadRequest("No such inspection.");
            }
            if (model.Kilometers < inspection.PreviousKilometers)
            {
                return BadRequest($"The car had {inspection.PreviousKilometers} km already.");
            }
            var view = inspection.View;
            (view.Fuel, view.Kilometers, view.Comments, view.UploadImagesPostponed) =
                (model.Fuel, model.Kilometers, model.Comments, model.PostponeImagesUpload);
            inspection.Task.Kilometers = model.Kilometers;
            return Json(view);
        });
        drivers.MapPost("UploadInspectionImage", async (HttpContext context, long carInspectionId, string imageTag) =>
        {
            var inspection = InspectionOf(Caller(context), carInspectionId);
            var tag = InspectionTags.FirstOrDefault(t => string.Equals(t, imageTag, StringComparison.OrdinalIgnoreCase));
            var file = context.Request.HasFormContentType ? (await context.Request.ReadFormAsync()).Files.FirstOrDefault() : null;
            if (inspection == null)
            {
                return BadRequest("No such inspection.");
            }
            if (tag == null || file == null || file.Length == 0 || !file.ContentType.StartsWith("image/"))
            {
                return BadRequest("An image of the car's front, back, left side or right side is required.");
            }
            using var bytes = new MemoryStream();
            await file.CopyToAsync(bytes);
            inspection.Images[tag] = (bytes.ToArray(), file.ContentType);
            typeof(CarInspectionViewModel).GetProperty(tag + "Image")
                .SetValue(inspection.View, $"{context.Request.Scheme}://{context.Request.Host}/inspections/{carInspectionId}/{tag}");
            return Json(inspection.View);
        });
        app.MapGet("/inspections/{id}/{tag}", (long id, string tag) =>
            _inspections.FirstOrDefault(i => i.View.Id == id)?.Images.GetValueOrDefault(tag) is { Bytes: not null } image
                ? Results.File(image.Bytes, image.Type)
                : Results.NotFound());
        drivers.MapGet("GetHoursOnline", (HttpContext context, long taskId) =>
        {
            var driver = Caller(context);
            if (!Tasks(driver).Any(t => t.TorrizoTaskId == taskId))
            {
                return BadRequest("No such task.");
            }
            var shift = _shifts.LastOrDefault(s => s.Driver == driver && s.Task.TorrizoTaskId == taskId);
            return Json(shift == null ? null : Online(shift));
        });
        drivers.MapPost("EndShift", (HttpContext context, long torrizoTaskId) =>
        {
            var driver = Caller(context);
            var shift = RunningShift(driver);
            if (shift?.Task.TorrizoTaskId != torrizoTaskId)
            {
                return BadRequest("No shift is running in this car.");
            }
            if (OnRide(driver))
            {
                return Business("INVALID_STATUS", "A ride is in progress.");
            }
            shift.Ended = DateTime.UtcNow;
            shift.End = Inspect(shift.Task, CarInspectionType.EndShift);
            driver.Driver.Available = false;
            Rides.Where(r => r.OfferedTo == driver).ToList().ForEach(Withdraw);
            var rides = Rides.Where(r => r.Driver == driver && r.DroppedOff >= shift.Began).ToList();
            var unpaid = rides.Where(r => r.Status == TorrizoBookingStatus.PaymentFailedWaitingForClientPayment).ToList();
            return Json(new EndShiftResponse
            {
                CarInspectionId = shift.End.View.Id, JobsCompleted = rides.Count(r => r.Status >= TorrizoBookingStatus.FinishedUnpaid),
                JobsDeclined = Rides.Count(r => r.Declined.Contains(driver) && r.Requested >= shift.Began),
                TimeActive = Online(shift).ToString(@"hh\:mm", CultureInfo.InvariantCulture),
                DistanceDriver = (rides.Sum(Driven) / 1000).ToString("0.0", CultureInfo.InvariantCulture) + " km",
                Cash = rides.Where(r => r.Status == TorrizoBookingStatus.FinishedPaidWithCash).Sum(r => r.Price ?? 0),
                UnPaidCash = Money(unpaid.Sum(r => r.Price ?? 0)), UnPaidRides = unpaid.Count, PreviousKilometers = shift.Begin.PreviousKilometers
            });
        });

        drivers.MapGet("GetUpcomingTorrizoDriverBooking", (HttpContext context) =>
        {
            var driver = Caller(context);
            return Json(Rides.Where(r => r.Driver == driver && r.BookLater && r.Status == TorrizoBookingStatus.Created)
                .OrderBy(r => r.PickupTime).Select(r => DriverView(r, r.BookingId)));
        });
        drivers.MapGet("GetUndecidedUpcomingTorrizoDriverBookingRequest", (HttpContext context) =>
        {
            var driver = Caller(context);
            return Json(Rides.Where(r => r.OfferedTo == driver && r.BookLater).OrderBy(r => r.PickupTime).Select(r =>
            {
                var view = JObject.FromObject(DriverView(r, r.OfferId)).ToObject<UndecidedBookingViewModel>();
                (view.AssignedBookingId, view.BookingId) = (r.OfferId, r.RequestId);
                return view;
            }));
        });
        drivers.MapGet("GetAssignBookLaterRides", (HttpContext context) => Json(Caller(context).AssignBookLaterRides));
        drivers.MapPost("UpdateAssignBookLaterRides", (HttpContext context, bool assignBookLaterRides) =>
        {
            var driver = Caller(context);
            driver.AssignBookLaterRides = assignBookLaterRides;
            Reconsider(driver);
            return Results.Ok();
        });
        drivers.MapPost("StartBookLaterRide", async (HttpContext context) =>
        {
            var model = await Read<StartBookLaterRideBindingModel>(context.Request);
            var driver = Caller(context);
            var ride = DriverRide(context, model.BookingId);
            if (ride == null)
            {
                return NoRide();
            }
            if (!ride.BookLater || ride.Status != TorrizoBookingStatus.Created)
            {
                return InvalidStatus(ride);
            }
            if (OnRide(driver) || OnRide(ride.Passenger))
            {
                return Business("INVALID_STATUS", "The driver or the passenger is on another ride.");
            }
            Move(driver.Driver, model.LatLng);
            ride.Status = TorrizoBookingStatus.Started;
            Track(ride);
            Push(ride.Passenger, "AssignedTorrizoDriverBooking", BookingData(ride));
            return Results.Ok();
        });

        drivers.MapPost("UploadTripData", async (HttpContext context) =>
        {
            var model = await Read<UploadTripDataBindingModel>(context.Request);
            var ride = DriverRide(context, model.BookingId);
            if (ride == null)
            {
                return NoRide();
            }
            if (model.Positions == null || model.Positions.Count == 0)
            {
                return BadRequest("The trip has no positions.");
            }
            var trip = TripOf(ride);
            trip.Positions.AddRange(model.Positions);
            trip.Positions.Sort((a, b) => a.DateTime.CompareTo(b.DateTime));
            var last = trip.Positions.Last();
            Move(ride.Driver.Driver, new LatLng { Lat = last.Latitude, Lng = last.Longitude }, last.Heading.ToString(CultureInfo.InvariantCulture));
            return Results.Ok();
        });
        drivers.MapPost("UploadRideData", async (HttpContext context) =>
        {
            var model = await Read<UpdateRideDataBindingModel>(context.Request);
            var ride = DriverRide(context, model.BookingId);
            if (ride == null)
            {
                return NoRide();
            }
            if (Decode(model.Points ?? "") is not { Count: > 1 })
            {
                return BadRequest("The route is not an encoded polyline of two points or more.");
            }
            var trip = TripOf(ride);
            trip.Points = trip.Points == null || model.ForceUpdate ? model.Points : trip.Points;
            return Results.Ok();
        });
        drivers.MapGet("GetDriverStatus", (HttpContext context) =>
        {
            var driver = Caller(context);
            return Json(_trips.Where(t => t.Key.Driver == driver).SelectMany(t => t.Value.Positions.Select(p => new DriverLocation
            {
                LastKnownLocation = new Location { Lat = p.Latitude, Lng = p.Longitude }, LastKnownTimeStamp = p.DateTime.UtcDateTime,
                Busy = t.Key.PickedUp <= p.DateTime.UtcDateTime && !(t.Key.DroppedOff < p.DateTime.UtcDateTime)
            })).OrderByDescending(l => l.LastKnownTimeStamp));
        });
        drivers.MapGet("GetClientData", (HttpContext context, long torrizoBookingId) =>
        {
            var data = DriverRide(context, torrizoBookingId)?.Passenger.ClientData;
            return data == null
                ? NoRide()
                : Json(new ClientDataViewModel
                {
                    TorrizoBookingId = torrizoBookingId, Age = data.Age, Sex = data.Sex, DepartureDate = data.DepartureDate,
                    PassportId = data.PassportId
                });
        });
        drivers.MapPost("UpdateClientData", async (HttpContext context) =>
        {
            var model = await Read<ClientDataViewModel>(context.Request);
            var data = DriverRide(context, model.TorrizoBookingId ?? 0)?.Passenger.ClientData;
            if (data == null)
            {
                return NoRide();
            }
            if (model.Age is < 0 or > 120)
            {
                return BadRequest("The age is out of range.");
            }
            (data.Age, data.Sex) = (model.Age ?? data.Age, model.Sex ?? data.Sex);
            (data.DepartureDate, data.PassportId) = (model.DepartureDate ?? data.DepartureDate, model.PassportId ?? data.PassportId);
            return Results.Ok();
        });
        drivers.MapGet("GetAvailableJobIssues", () => Json(DriverApp.Issues));
        drivers.MapPost("ReportJobIssue", async (HttpContext context) =>
        {
            var model = await Read<ReportIssueViewModel>(context.Request);
            var ride = long.TryParse(model.JobUId, out var id) ? DriverRide(context, id) : null;
            var issue = DriverApp.Issues.FirstOrDefault(i => i.Id == model.IssueId);
            if (ride == null)
            {
                return NoRide();
            }
            if (issue == null)
            {
                return BadRequest("No such issue.");
            }
            Console.WriteLine($"issue on job {id} from {ride.Driver.Identifier}: {issue.Text}: {model.Message}");
            return Results.Ok();
        });

        drivers.MapGet("GetDriverAppVersion", () => Results.Text(DriverApp.AppVersion));
        drivers.MapGet("GetTorrizoDriverSettigs", () =>
        {
            var configuration = Configuration;
            return Json(new DriverSettings
            {
                EnableRideCostCalculation = DriverApp.EnableRideCostCalculation,
                CollectPassports = new Collectpassports { Key = "CollectPassports", Value = configuration.CollectPassports.ToString() },
                MaximumExtraFees = new Maximumextrafees { Key = "MaximumExtraFees", Value = (int)configuration.MaximumExtraFees },
                MaximumCost = new Maximumcost { Key = "MaximumCost", Value = (int)configuration.MaximumCost },
                CancelationPeriodLater = new Setting<string>
                {
                    Key = "CancelationPeriodLater", Value = configuration.DriverBookingCancelationPeriodInMinutesForClientNoShowLater.ToString()
                },
                CancelationPeriodNow = new Setting<string>
                {
                    Key = "CancelationPeriodNow", Value = configuration.DriverBookingCancelationPeriodInMinutesForClientNoShowNow.ToString()
                }
            });
        });
        drivers.MapGet("GetMatchingRadius", (HttpContext context) => Json(Caller(context).MatchingRadius));
        drivers.MapGet("GetMaximumAllowedMatchingRadius", () => Json((int)DriverSearchRadius));
        drivers.MapPost("SetMatchingRadius", (HttpContext context, int radius) =>
        {
            if (radius < 1 || radius > DriverSearchRadius)
            {
                return BadRequest($"The radius is from 1 to {DriverSearchRadius} metres.");
            }
            var driver = Caller(context);
            driver.MatchingRadius = radius;
            Reconsider(driver);
            return Results.Ok();
        });
        drivers.MapGet("GetPricingData", (double lat, double lng) =>
        {
            var fleet = DriverApp.FleetLocations.FirstOrDefault(f => lat >= f.South && lat <= f.North && lng >= f.West && lng <= f.East);
            if (fleet == null)
            {
                return BadRequest("No fleet location serves this position.");
            }
            var (w, s, e, n) = (fleet.West, fleet.South, fleet.East, fleet.North);
            return Json(new PricingDataViewModel
            {
                FleetLocation = new PricingDataViewModel.FleetLocationViewModel
                {
                    Id = fleet.Id, Name = fleet.Name, LocalizedName = fleet.LocalizedName,
                    MapLocationWKT = FormattableString.Invariant($"POINT ({(w + e) / 2} {(s + n) / 2})"),
                    AreaWKT = FormattableString.Invariant($"POLYGON (({w} {s}, {e} {s}, {e} {n}, {w} {n}, {w} {s}))")
                },
                Zones = new List<PricingDataViewModel.ZoneViewModel>(),
                TransferServicePriceList = new List<PricingDataViewModel.TransferServicePriceListViewModel>(),
                TorrizoServicePriceList = Fares.Families.Select(f => new PricingDataViewModel.TorrizoServicePriceListViewModel
                {
                    FleetLocationId = fleet.Id, CarServiceFamilyId = f.Id, BaseFare = f.BaseFare, MinimumFare = f.MinimumFare,
                    FarePerMinute = f.FarePerMinute, FarePerKilometer = f.FarePerKilometer
                }).ToList()
            });
        });
    }
}

partial class User
{
    /// <summary>The driver's matching radius in metres; null when the driver has set none.</summary>
    public int? MatchingRadius { get; set; }
    /// <summary>Whether dispatch offers the driver rides booked for later.</summary>
    public bool AssignBookLaterRides { get; set; } = true;
    /// <summary>What drivers collected about this passenger (age, sex, departure, passport).</summary>
    public ClientDataViewModel ClientData { get; set; } = new ClientDataViewModel();
}

/// <summary>data/drivers.json: the driver app's version and rules, the fleet locations, the cars per driver id, the job issues.</summary>
class DriverApp
{
    public string AppVersion { get; set; }
    /// <summary>The share of a fare the fleet keeps; the driver earns the rest.</summary>
    public decimal CommissionPercentage { get; set; }
    public bool EnableRideCostCalculation { get; set; }
    public List<FleetArea> FleetLocations { get; set; }
    public Dictionary<long, List<TorrizoDriverTaskViewModel>> Tasks { get; set; }
    public List<IssuesViewModel> Issues { get; set; }

    public class FleetArea
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string LocalizedName { get; set; }
        public double South { get; set; }
        public double West { get; set; }
        public double North { get; set; }
        public double East { get; set; }
    }
}

/// <summary>A driver's shift in a car, from BeginShift to EndShift, with its two inspections.</summary>
class Shift
{
    public TorrizoDriverTaskViewModel Task { get; set; }
    public User Driver { get; set; }
    public DateTime Began { get; set; }
    public DateTime? Ended { get; set; }
    public Inspection Begin { get; set; }
    public Inspection End { get; set; }
}

/// <summary>A car inspection: what the driver reported, the car's reading before it, its pictures by tag.</summary>
class Inspection
{
    public CarInspectionViewModel View { get; set; }
    public TorrizoDriverTaskViewModel Task { get; set; }
    public int PreviousKilometers { get; set; }
    public Dictionary<string, (byte[] Bytes, string Type)> Images { get; } = new Dictionary<string, (byte[] Bytes, string Type)>();
}

/// <summary>What the driver uploaded about a ride: its trip positions and its route as an encoded polyline.</summary>
class Trip
{
    public List<TripPosition> Positions { get; } = new List<TripPosition>();
    public string Points { get; set; }
}
