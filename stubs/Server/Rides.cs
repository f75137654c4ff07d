// Stand-in for the backend's passenger side of a ride: the car families' prices for a route
// (data/fares.json), booking requests for now or later, boat requests, the request and booking
// status the passenger follows, cancellations with the fees of data/configuration.json, payment
// method, drop-off and notes changes, ratings, the ride history and upcoming rides, the chat with
// the driver, the static ride maps (PNG drawn with SkiaSharp) and the billing stand-in: card and
// PayPal charges answer unpaid until the console command "pay <bookingId>" lets that booking's
// charges through; its 3-D Secure page is served here.
using System.Globalization;
using Newtonsoft.Json;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Internals;
using Rensaria.Services.Models;
using SkiaSharp;

partial class Backend
{
    public List<Ride> Rides { get; } = new List<Ride>();
    long _lastId = 1000;
    Fares _fares;
    List<CarServiceFamilyViewModel> _families;

    Fares Fares => _fares ??= Load<Fares>("fares.json");
    List<CarServiceFamilyViewModel> Families => _families ??= Load<List<CarServiceFamilyViewModel>>("families.json");
    AppConfigurationModelAuthorized Configuration => Load<AppConfigurationModelAuthorized>("configuration.json");

    /// <summary>Requests, bookings and offers share one sequence, so an id names one of them only.</summary>
    public long NextId() => ++_lastId;

    CarServiceFamilyViewModel Family(long id) => Families.FirstOrDefault(f => f.Id == id);

    static bool IsBoat(CarServiceFamilyViewModel family) => family?.Name == "Boat";

    static double Metres(LatLng from, LatLng to) => Distance(from.Lat, from.Lng, to.Lat, to.Lng);

    /// <summary>Base fare plus the distance and time rates of the family, never below its minimum fare.</summary>
    decimal Fare(long familyId, double metres, double seconds)
    {
        var rates = Fares.Families.First(f => f.Id == familyId);
        var fare = rates.BaseFare + (decimal)(metres / 1000) * rates.FarePerKilometer + (decimal)(seconds / 60) * rates.FarePerMinute;
        return Math.Round(Math.Max(fare, rates.MinimumFare), 2);
    }

    decimal Estimate(long familyId, TorrizoLocationViewModel from, TorrizoLocationViewModel to)
    {
        var metres = Metres(from.Geography, to.Geography);
        return Fare(familyId, metres, metres / CitySpeed);
    }

    /// <summary>The car families with their price for the route; boats are offered apart.</summary>
    List<CarViewModelForTransfer> Cars(TorrizoLocationViewModel from, TorrizoLocationViewModel to) =>
        Families.Where(f => !IsBoat(f)).Select(f => new CarViewModelForTransfer { Id = f.Id, EstimatedPrice = Estimate(f.Id, from, to) }).ToList();

    bool NearPort(TorrizoLocationViewModel location) =>
        Fares.Ports.Any(p => Distance(p.Lat, p.Lng, location.Geography.Lat, location.Geography.Lng) <= Fares.PortRadius);

    static string Money(decimal? amount) => amount?.ToString("F2", CultureInfo.InvariantCulture);

    static string FullName(User user) => $"{user.Profile.FirstName} {user.Profile.LastName}".Trim();

    static bool TryPickupTime(TorrizoDateTimeViewModel value, out DateTime time) =>
        DateTime.TryParseExact(value?.Date + " " + value?.Time, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture,
            DateTimeStyles.AssumeLocal, out time);

    /// <summary>A location from the flattened query keys (Prefix.Geography.Lat …), or null without coordinates.</summary>
    static TorrizoLocationViewModel QueryLocation(IQueryCollection query, string prefix) =>
        double.TryParse(query[prefix + ".Geography.Lat"], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
        && double.TryParse(query[prefix + ".Geography.Lng"], NumberStyles.Float, CultureInfo.InvariantCulture, out var lng)
            ? new TorrizoLocationViewModel
            {
                PlaceId = query[prefix + ".PlaceId"], Name = query[prefix + ".Name"], Address = query[prefix + ".Address"],
                Geography = new LatLng { Lat = lat, Lng = lng }
            }
            : null;

    /// <summary>The caller's ride that the id names, as its request or as its booking.</summary>
    Ride RideOf(HttpContext context, long id)
    {
        var user = Caller(context);
        return Rides.FirstOrDefault(r => (r.Passenger == user || r.Driver == user) && (r.RequestId == id || r.BookingId == id));
    }

    static IResult NoRide() => BadRequest("No such ride.");

    static IResult NoLocations() => BadRequest("The pickup and drop-off locations are required.");

    static IResult InvalidStatus(Ride ride) => Business("INVALID_STATUS", $"The ride is {ride.Status}.");

    /// <summary>Why a ride's rating is refused (no such ride, not dropped off yet, not 1 to 5), or null.</summary>
    static IResult RatingRefused(Ride ride, TorrizoRatingModel model) =>
        ride == null ? NoRide()
        : ride.DroppedOff == null ? InvalidStatus(ride)
        : model.Rating < 1 || model.Rating > 5 ? BadRequest("A rating is from 1 to 5.")
        : null;

    Ride NewRide(User passenger, TorrizoLocationViewModel pickup, TorrizoLocationViewModel dropoff, long categoryId, bool bookLater, DateTime pickupTime)
    {
        var ride = new Ride
        {
            RequestId = NextId(), Passenger = passenger, Pickup = pickup, Dropoff = dropoff, CategoryId = categoryId,
            BookLater = bookLater, PickupTime = pickupTime, Requested = DateTime.UtcNow, EstimatedPrice = Estimate(categoryId, pickup, dropoff)
        };
        Rides.Add(ride);
        return ride;
    }

    /// <summary>
    /// Keeps the passenger's client status on the ride: the request while a driver is searched for
    /// now, the booking while it runs, idle otherwise.
    /// </summary>
    void Track(Ride ride)
    {
        var passenger = ride.Passenger;
        var type = ride.Searching && !ride.BookLater ? "TorrizoBookingRequest"
            : ride.Status >= TorrizoBookingStatus.Started && ride.Status <= TorrizoBookingStatus.OnRide ? "TorrizoBooking"
            : null;
        if (type != null)
        {
            passenger.Status = new ClientStatusViewModel
            {
                ResourceType = type, ResourceId = ride.BookingId != 0 ? ride.BookingId : ride.RequestId, Status = ride.Status.ToString(),
                JsonData = JsonConvert.SerializeObject(BookingData(ride), Settings)
            };
        }
        else if (passenger.Status != null && (passenger.Status.ResourceId == ride.RequestId || passenger.Status.ResourceId == ride.BookingId))
        {
            passenger.Status = null;
        }
    }

    /// <summary>The app's AssignedBookingData: the client status's JsonData and the assignment push.</summary>
    object BookingData(Ride ride)
    {
        var driver = ride.Driver;
        return new
        {
            UserId = ride.Passenger.Id, DriverBookingId = ride.BookingId, ride.BookingId, BookingRequestId = ride.RequestId,
            Name = driver?.Profile.FirstName, Photo = driver?.Profile.PhotoUrl, Rating = driver == null ? null : DriverRating(driver),
            CarDescription = driver?.Driver.Car, driver?.Driver.RegistrationNo, DriverPhoneNumber = driver?.Identifier,
            RequestedTorrizoCategoryId = ride.CategoryId, PickupLocation = ride.Pickup, DropoffLocation = ride.Dropoff
        };
    }

    /// <summary>The push payload of the driver's steps: DriverArriving, DriverArrived, StartJourney.</summary>
    static object StepData(Ride ride) => new { UserId = ride.Passenger.Id, ride.BookingId, BookingRequestId = ride.RequestId };

    string DriverRating(User driver)
    {
        var ratings = Rides.Where(r => r.Driver == driver && r.DriverRating != null).Select(r => (double)r.DriverRating).ToList();
        return ratings.Count == 0 ? null : ratings.Average().ToString("0.0", CultureInfo.InvariantCulture);
    }

    TorrizoDriverBookingStatusViewModel StatusView(Ride ride)
    {
        var driver = ride.Driver.Driver;
        var position = new LatLng { Lat = driver.Lat, Lng = driver.Lng };
        var metres = Metres(position, ride.Status >= TorrizoBookingStatus.OnRide ? ride.Dropoff.Geography : ride.Pickup.Geography);
#pragma warning disable CS0612 // Status: the string the app parses
        return new TorrizoDriverBookingStatusViewModel
        {
            Name = ride.Driver.Profile.FirstName, Photo = ride.Driver.Profile.PhotoUrl, PhoneNumber = ride.Driver.Identifier,
            RequestedTorrizoCategoryId = ride.CategoryId, DispatchedTorrizoCategoryId = driver.CategoryId,
            UserHasAcceptedTorrizoCategoryPromotedCar = ride.PromotionAccepted, RegistrationNo = driver.RegistrationNo,
            CarDescription = driver.Car, Rating = DriverRating(ride.Driver), DriverPosition = position, Status = ride.Status.ToString(),
            TorrizoBookingStatus = ride.Status, BearingInfo = driver.Bearing.ToString(CultureInfo.InvariantCulture),
            Duration = TimeSpan.FromSeconds(Math.Round(metres / CitySpeed)), Distance = Math.Round(metres), PaymentMethod = ride.PaymentMethod,
            StripeCardId = ride.StripeCardId, PayPalClientMetadataId = ride.PayPalClientMetadataId, BookLater = ride.BookLater,
            EstimatedPrice = ride.EstimatedPrice, Notes = ride.Notes
        };
#pragma warning restore CS0612
    }

    UpcomingBookingRequestViewModel UpcomingView(Ride ride)
    {
        var driver = ride.Driver;
        var family = Family(driver?.Driver.CategoryId ?? ride.CategoryId);
        var car = driver?.Driver.Car.Split(' ', 2);
        return new UpcomingBookingRequestViewModel
        {
            BookingId = ride.BookingId != 0 ? ride.BookingId : ride.RequestId, BookingRequestId = ride.RequestId,
            PickupDateTime = ride.PickupTime, PickupLocation = ride.Pickup, DropoffLocation = ride.Dropoff,
            DriverImageUrl = driver?.Profile.PhotoUrl, TorrizoCategory = Family(ride.CategoryId)?.Name, Price = ride.Price ?? ride.EstimatedPrice,
            EstimatedPrice = ride.EstimatedPrice, FixedPrice = true, DriverName = driver?.Profile.FirstName, DriverCarTypeMake = car?[0],
            DriverCarTypeModel = car?.ElementAtOrDefault(1), DriverCarCategoryName = family?.Name, DriverCarCategoryDescription = family?.Description,
            DriverCarLicenseNumber = driver?.Driver.RegistrationNo, Notes = ride.Notes
        };
    }

    /// <summary>The ClientRatingViewModel of the CompletedTorrizoBooking and PaymentFailed… pushes.</summary>
    ClientRatingViewModel RatingView(Ride ride, string returnUrl) => new ClientRatingViewModel
    {
        UserId = ride.Passenger.Id, DriverBookingId = ride.BookingId, BookingRequestId = ride.RequestId,
        Name = ride.Driver.Profile.FirstName, Photo = ride.Driver.Profile.PhotoUrl, Rating = DriverRating(ride.Driver),
        RegistrationNo = ride.Driver.Driver.RegistrationNo, CarDescription = ride.Driver.Driver.Car, PickupDateTime = ride.PickedUp,
        DropoffDateTime = ride.DroppedOff, Status = ride.Status.ToString(), Price = Money(ride.Price), PickupLocation = ride.Pickup,
        DropoffLocation = ride.Dropoff, ReturnUrl = returnUrl, PaymentIdentId = returnUrl == null ? null : ride.PaymentIdentId
    };

    /// <summary>
    /// Takes the fare of a dropped-off ride: cash completes it; a card or PayPal goes to the
    /// billing stand-in, which leaves it unpaid (a first card failure asks for 3-D Secure on the
    /// page at the returned URL) unless "pay" let this booking's charges through.
    /// </summary>
    void Settle(Ride ride, HttpRequest request, bool authenticated)
    {
        if (ride.PaymentMethod == PaymentMethodExtended.Cash || ride.Chargeable)
        {
            ride.Status = ride.PaymentMethod == PaymentMethodExtended.Cash ? TorrizoBookingStatus.FinishedPaidWithCash : TorrizoBookingStatus.FinishedPaid;
            var family = Family(ride.CategoryId);
            var rates = Fares.Families.First(f => f.Id == ride.CategoryId);
            ride.Record = new TorrizoBookingViewModel
            {
                TransferBookingRequestId = ride.RequestId, Created = ride.Requested, PickupDateTime = ride.PickedUp,
                DropoffDateTime = ride.DroppedOff, PickupAddress = ride.Pickup.Address, DropoffAddress = ride.Dropoff.Address,
                Status = ride.Status, Price = Money(ride.Price), Currency = Fares.Currency, Distance = Math.Round(Metres(ride.Pickup.Geography, ride.Dropoff.Geography)),
                DurationInSeconds = (int?)(ride.DroppedOff - ride.PickedUp)?.TotalSeconds, RideRating = ride.DriverRating?.ToString(),
                DriverName = ride.Driver.Profile.FirstName, DriverImageUrl = ride.Driver.Profile.PhotoUrl, DriverRating = DriverRating(ride.Driver),
                DriverCarRegistrationNo = ride.Driver.Driver.RegistrationNo, DriverCarType = ride.Driver.Driver.Car,
                DriverCarCategoryName = family.Name, DriverCarCategoryDescription = family.Description, PaymentMethod = ride.PaymentMethod,
                StripeCardId = ride.StripeCardId, BaseFare = Money(rates.BaseFare), MinimumFare = Money(rates.MinimumFare),
                FarePerMinute = Money(rates.FarePerMinute), FarePerKilometer = Money(rates.FarePerKilometer),
                PickupLocation = ride.Pickup.Geography, DropoffLocation = ride.Dropoff.Geography
            };
            ride.Passenger.History.Add(ride.Record);
            Track(ride);
            Push(ride.Passenger, "CompletedTorrizoBooking", RatingView(ride, null));
            return;
        }
        ride.Status = TorrizoBookingStatus.PaymentFailedWaitingForClientPayment;
        ride.PaymentIdentId = "pi_" + Guid.NewGuid().ToString("N");
        var secure = ride.PaymentMethod == PaymentMethodExtended.CreditCard && !authenticated;
        Track(ride);
        Push(ride.Passenger, "PaymentFailedWaitingForClientPayment",
            RatingView(ride, secure ? $"{request.Scheme}://{request.Host}/billing/3ds/{ride.PaymentIdentId}" : null));
    }

    /// <summary>What cancelling costs the passenger now, by the rules of data/configuration.json.</summary>
    decimal CancelFee(Ride ride)
    {
        var configuration = Configuration;
        if (ride.BookLater)
        {
            return ride.Driver != null ? configuration.ClientBookingCancelationFeeForBookLater : 0;
        }
        return ride.Accepted != null && DateTime.UtcNow - ride.Accepted > TimeSpan.FromMinutes(configuration.ClientBookingCancelationPeriodInMinutes)
            ? configuration.ClientBookingCancelationFee
            : 0;
    }

    /// <summary>Ends the ride as cancelled by its passenger, with the fee if there is one.</summary>
    void CancelByPassenger(Ride ride)
    {
        ride.Status = CancelFee(ride) > 0 ? TorrizoBookingStatus.CancelledByClientWithFee : TorrizoBookingStatus.CancelledByClient;
        Withdraw(ride);
        Track(ride);
    }

    /// <summary>The route from pickup to drop-off on a plain background: dashed while upcoming.</summary>
    static IResult RideMap(Ride ride, int width, int height, bool completed)
    {
        if (width <= 0 || height <= 0 || width > 4000 || height > 4000)
        {
            return BadRequest("The map size is out of range.");
        }
        var from = ride.Pickup.Geography;
        var to = ride.Dropoff.Geography;
        var scaleX = Math.Cos((from.Lat + to.Lat) / 2 * Math.PI / 180);
        var spanX = Math.Max(Math.Abs(to.Lng - from.Lng) * scaleX, 1e-4);
        var spanY = Math.Max(Math.Abs(to.Lat - from.Lat), 1e-4);
        var margin = Math.Min(width, height) * 0.15f;
        var scale = Math.Min((width - 2 * margin) / spanX, (height - 2 * margin) / spanY);
        SKPoint Point(LatLng p) => new SKPoint(
            (float)(width / 2.0 + (p.Lng - (from.Lng + to.Lng) / 2) * scaleX * scale),
            (float)(height / 2.0 - (p.Lat - (from.Lat + to.Lat) / 2) * scale));

        using var surface = SKSurface.Create(new SKImageInfo(width, height));
        var canvas = surface.Canvas;
        canvas.Clear(new SKColor(0xEC, 0xEF, 0xE6));
        var stroke = Math.Max(3f, width / 150f);
        using var line = new SKPaint
        {
            Color = new SKColor(0x2B, 0x6C, 0xD8), StrokeWidth = stroke, IsAntialias = true, Style = SKPaintStyle.Stroke,
            PathEffect = completed ? null : SKPathEffect.CreateDash(new[] { stroke * 3, stroke * 2 }, 0)
        };
        canvas.DrawLine(Point(from), Point(to), line);
        using var pickup = new SKPaint { Color = new SKColor(0x2E, 0xA0, 0x4A), IsAntialias = true };
        using var dropoff = new SKPaint { Color = new SKColor(0xD8, 0x3B, 0x2B), IsAntialias = true };
        canvas.DrawCircle(Point(from), stroke * 2.5f, pickup);
        canvas.DrawCircle(Point(to), stroke * 2.5f, dropoff);
        using var image = surface.Snapshot();
        using var png = image.Encode(SKEncodedImageFormat.Png, 100);
        return Results.File(png.ToArray(), "image/png");
    }

    /// <summary>
    /// Console commands: "pay &lt;bookingId&gt;": the billing stand-in takes that booking's charges from
    /// now on; "cancel &lt;bookingId&gt;": the dispatcher cancels that ride.
    /// </summary>
    public bool RunRideCommand(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length != 2 || (words[0] != "pay" && words[0] != "cancel") || !long.TryParse(words[1], out var id))
        {
            return false;
        }
        var ride = Rides.FirstOrDefault(r => r.BookingId == id);
        if (ride != null && words[0] == "pay")
        {
            ride.Chargeable = true;
        }
        else if (ride != null && ride.Status >= TorrizoBookingStatus.Created && ride.Status <= TorrizoBookingStatus.OnRide)
        {
            ride.Status = TorrizoBookingStatus.CancelledByDispatch;
            Track(ride);
            Push(ride.Passenger, "CancelledByDispatch", StepData(ride));
            OfferWaiting();
        }
        Console.WriteLine(ride == null ? $"no booking {id}" : words[0] == "pay" ? $"card charges of booking {id} now go through" : $"cancelled booking {id}");
        return true;
    }

    public void MapRides(WebApplication app)
    {
        app.MapGet("/api/Web/GetTransferServiceAvailableCars", (HttpRequest request) =>
        {
            var pickup = QueryLocation(request.Query, "PickupLocation");
            var dropoff = QueryLocation(request.Query, "DropoffLocation");
            return pickup == null || dropoff == null ? NoLocations() : Json(Cars(pickup, dropoff));
        });
        // A ride for now is offered in the families that have a driver free near the pickup.
        app.MapGet("/api/v2/Web/GetTransferServiceAvailableCars", (HttpRequest request) =>
        {
            var pickup = QueryLocation(request.Query, "PickupLocation");
            var dropoff = QueryLocation(request.Query, "DropoffLocation");
            var later = bool.TryParse(request.Query["IsBookLater"], out var bookLater) && bookLater;
            return pickup == null || dropoff == null
                ? NoLocations()
                : Json(new GetTransferServiceAvailableCarsViewModel
                {
                    HasBoatService = NearPort(pickup) && NearPort(dropoff), BookLaterMinimumBookingHours = Fares.BookLaterMinimumBookingHours,
                    AllowElectronicPayments = Configuration.AllowElectronicPayments,
                    CarViewModelForTransfers = Cars(pickup, dropoff).Where(c => later || Drivers.Any(d => d.Driver.Available && !Busy(d)
                        && (d.Driver.CategoryId == c.Id || d.Driver.Promotions.Contains(c.Id)) && Metres(pickup.Geography, new LatLng { Lat = d.Driver.Lat, Lng = d.Driver.Lng }) <= DriverSearchRadius)).ToList()
                });
        });

        // The 3-D Secure page of the billing stand-in: its link leads to the app's return address.
        app.MapGet("/billing/3ds/{paymentIdentId}", (string paymentIdentId) => Results.Content(
            "<html><body><h1>Payment authorization</h1><p>Confirm the card payment.</p>" +
            $"<a href=\"https://lornetix.com/payment?paymentIdentId={Uri.EscapeDataString(paymentIdentId)}\">Confirm</a></body></html>",
            "text/html"));

        var client = Authorized(app, "/api/Client");
        client.MapPost("AddTorrizoDriverBookingRequest", async (HttpContext context) =>
        {
            var model = await Read<TorrizoDriverBookingRequestForClientBindingModel>(context.Request);
            var passenger = Caller(context);
            var family = Family(model.TorrizoCategoryId);
            var pickupTime = DateTime.Now;
            if (model.PickupLocation?.Geography == null || model.DropoffLocation?.Geography == null)
            {
                return NoLocations();
            }
            if (family == null || IsBoat(family))
            {
                return BadRequest("No such car category.");
            }
            if (!model.BookLater && passenger.Status != null)
            {
                return Business("INVALID_STATUS", "A ride is already in progress.");
            }
            if (model.BookLater && (!TryPickupTime(model.PickUpDateTime, out pickupTime)
                || pickupTime < DateTime.Now.AddHours(Fares.BookLaterMinimumBookingHours)))
            {
                return BadRequest($"A ride can be scheduled from {Fares.BookLaterMinimumBookingHours} hours ahead.");
            }
            var ride = NewRide(passenger, model.PickupLocation, model.DropoffLocation, family.Id, model.BookLater, pickupTime);
            ride.PaymentMethod = model.PaymentMethod;
            ride.StripeCardId = model.StripeCardId;
            ride.PayPalClientMetadataId = model.PayPalClientMetadataId;
            ride.Notes = model.Notes;
            Offer(ride);
            Track(ride);
            return Json(new TorrizoDriverBookingRequestForClientViewModel
            {
                Id = ride.RequestId, PickupAddress = ride.Pickup.Address, PickupLocation = ride.Pickup.Geography,
                DropoffAddress = ride.Dropoff.Address, DropoffLocation = ride.Dropoff.Geography,
                PickUpDateTime = TorrizoDateTimeViewModel.FromDateTime(pickupTime), BookLater = ride.BookLater
            });
        });
        client.MapPost("AddBoatBookingRequest", async (HttpContext context) =>
        {
            var model = await Read<BoatBookingRequestBindingModel>(context.Request);
            if (model.PickupLocation?.Geography == null || model.DropoffLocation?.Geography == null
                || !NearPort(model.PickupLocation) || !NearPort(model.DropoffLocation))
            {
                return BadRequest("A boat sails between ports.");
            }
            var pickupTime = TryPickupTime(model.PickUpDateTime, out var time) ? time : DateTime.Now;
            Offer(NewRide(Caller(context), model.PickupLocation, model.DropoffLocation, Families.First(IsBoat).Id, true, pickupTime));
            return Results.Ok();
        });
        client.MapPost("CancelTorrizoBookingRequest", (HttpContext context, long bookingRequestId) =>
        {
            var ride = RideOf(context, bookingRequestId);
            if (ride == null)
            {
                return NoRide();
            }
            if (!ride.Searching)
            {
                return InvalidStatus(ride);
            }
            CancelByPassenger(ride);
            return Results.Ok();
        });
        client.MapGet("GetTorrizoBookingRequestStatus", (HttpContext context, long bookingRequestId) =>
        {
            var ride = RideOf(context, bookingRequestId);
            return ride == null
                ? NoRide()
                : Json(new BookingRequestStatusViewModel
                {
                    BookingRequestId = ride.RequestId, RequestedTorrizoCategoryId = ride.CategoryId, BookLater = ride.BookLater,
                    PickupLocationViewModel = ride.Pickup, DropoffLocationViewModel = ride.Dropoff
                });
        });
        client.MapGet("GetTorrizoBookingStatus", (HttpContext context, long bookingId) =>
        {
            var ride = RideOf(context, bookingId);
            return ride?.Driver == null ? NoRide() : Json(StatusView(ride));
        });
        client.MapPut("RateTorrizoBooking", async (HttpContext context) =>
        {
            var model = await Read<TorrizoRatingModel>(context.Request);
            var ride = RideOf(context, model.BookingId);
            var refused = RatingRefused(ride?.Driver == null ? null : ride, model);
            if (refused != null)
            {
                return refused;
            }
            ride.DriverRating = model.Rating;
            if (ride.Record != null)
            {
                ride.Record.RideRating = model.Rating.ToString();
                ride.Record.DriverRating = DriverRating(ride.Driver);
            }
            return Results.Ok();
        });
        client.MapPut("UpdateBookingPaymentMethod", async (HttpContext context) =>
        {
            var model = await Read<UpdateBookingRequestPaymentMethod>(context.Request);
            var ride = RideOf(context, model.BookingId);
            if (ride == null)
            {
                return NoRide();
            }
            if (ride.Status < TorrizoBookingStatus.Created || ride.Status > TorrizoBookingStatus.OnRide)
            {
                return InvalidStatus(ride);
            }
            ride.PaymentMethod = model.PaymentMethod;
            ride.StripeCardId = model.StripeCardId;
            ride.PayPalClientMetadataId = model.PayPalClientMetadataId;
            return Json(UpcomingView(ride));
        });
        client.MapPost("UpdateDroffLocationByBookingId", async (HttpContext context) =>
        {
            var model = await Read<UpdateDroffLocationByBookingIdBindingModel>(context.Request);
            var ride = RideOf(context, model.BookingId);
            if (ride == null || model.Location == null)
            {
                return ride == null ? NoRide() : BadRequest("The drop-off location is required.");
            }
            if (ride.Status < TorrizoBookingStatus.Created || ride.Status > TorrizoBookingStatus.OnRide)
            {
                return InvalidStatus(ride);
            }
            ride.Dropoff = new TorrizoLocationViewModel { PlaceId = model.PlaceId, Name = model.Address, Address = model.Address, Geography = model.Location };
            ride.EstimatedPrice = Estimate(ride.CategoryId, ride.Pickup, ride.Dropoff);
            Track(ride);
            return Results.Ok();
        });
        client.MapPost("AcceptTorrizoCategoryPromotion", (HttpContext context, long bookingId) =>
        {
            var ride = RideOf(context, bookingId);
            if (ride?.Driver == null)
            {
                return NoRide();
            }
            ride.PromotionAccepted = true;
            return Results.Ok();
        });
        client.MapGet("GetCancelTorrizoBookingFee", (HttpContext context, long bookingId) =>
        {
            var ride = RideOf(context, bookingId);
            return ride == null ? NoRide() : Json(new CancellationFeeViewModel { Fee = CancelFee(ride) });
        });
        client.MapPost("CancelTorrizoBooking", (HttpContext context, long bookingId) =>
        {
            var ride = RideOf(context, bookingId);
            if (ride?.Driver == null)
            {
                return NoRide();
            }
            if (ride.Status < TorrizoBookingStatus.Created || ride.Status > TorrizoBookingStatus.Arrived)
            {
                return InvalidStatus(ride);
            }
            CancelByPassenger(ride);
            return Results.Ok();
        });
        client.MapGet("GetCancellationFees", (HttpContext context, long transferBookingRequestId) =>
        {
            var ride = RideOf(context, transferBookingRequestId);
            return ride == null ? NoRide() : Json(new CancellationFeeViewModel { Fee = CancelFee(ride) });
        });
        client.MapPost("CancelTransferBookingRequest", (HttpContext context, long transferBookingRequestId) =>
        {
            var ride = RideOf(context, transferBookingRequestId);
            if (ride == null)
            {
                return NoRide();
            }
            if (!ride.BookLater || ride.Status != TorrizoBookingStatus.Created)
            {
                return InvalidStatus(ride);
            }
            if (ride.PickupTime - DateTime.Now < TimeSpan.FromMinutes(Configuration.ClientBookingCancelationPeriodInMinutesForBookLater))
            {
                return Business("CAN_NOT_CANCEL", "The ride is too close to its pickup time to be cancelled.");
            }
            CancelByPassenger(ride);
            return Results.Ok();
        });
        client.MapGet("GetTorrizoBookingHistory", (HttpContext context, int skipCount, int takeCount) =>
            Json(Caller(context).History.AsEnumerable().Reverse().Skip(skipCount).Take(takeCount)));
        client.MapGet("GetUpcomingBookingRequests", (HttpContext context, int skipCount, int takeCount) =>
        {
            var passenger = Caller(context);
            return Json(Rides.Where(r => r.Passenger == passenger && r.BookLater && r.Status == TorrizoBookingStatus.Created)
                .OrderBy(r => r.PickupTime).Skip(skipCount).Take(takeCount).Select(UpcomingView));
        });
        client.MapPost("RetryPayment", async (HttpContext context) =>
        {
            var model = await Read<RetryPaymentBindingModel>(context.Request);
            var ride = RideOf(context, model.BookingId);
            if (ride == null)
            {
                return NoRide();
            }
            if (ride.Status != TorrizoBookingStatus.PaymentFailedWaitingForClientPayment)
            {
                return InvalidStatus(ride);
            }
            if (model.Check3DSecure && model.PaymentIdentId != ride.PaymentIdentId)
            {
                return BadRequest("No such payment.");
            }
            if (!model.Check3DSecure)
            {
                ride.PaymentMethod = model.PaymentMethod;
                ride.StripeCardId = model.StripeCardId;
                ride.PayPalClientMetadataId = model.PayPalClientMetadataId;
            }
            Settle(ride, context.Request, model.Check3DSecure);
            return Results.Ok();
        });
        client.MapPost("UpdateBookingRequestNotes", async (HttpContext context) =>
        {
            var model = await Read<UpdateBookingRequestNotesModel>(context.Request);
            var ride = RideOf(context, model.BookingRequestId);
            if (ride == null)
            {
                return NoRide();
            }
            ride.Notes = model.Notes;
            return Results.Ok();
        });
        client.MapPost("SendTextMessage", async (HttpContext context) =>
        {
            var model = await Read<SendTextMessageBindingModel>(context.Request);
            return SendText(RideOf(context, model.BookingId), Caller(context), model);
        });

        Authorized(app, "/api/Messaging").MapGet("GetMessagingLogFromBookingId", (HttpContext context, long bookingId) =>
        {
            var user = Caller(context);
            var ride = RideOf(context, bookingId);
            return ride == null
                ? NoRide()
                : Json(ride.Messages.Select(m => new MessagingLogEntryViewModel
                {
                    FromUserId = m.FromUserId, ToUserId = m.ToUserId, Incoming = m.ToUserId == user.Id, Payload = m.Payload,
                    SendDateTimeUtc = m.SendDateTimeUtc
                }));
        });

        var helper = Authorized(app, "/api/Helper");
        foreach (var route in new[] { "GetStaticMapForRideFromBookingId", "GetStaticMapForRide", "GetStaticMapForRideFromBookingRequestId" })
        {
            helper.MapGet(route, (HttpContext context, int width, int height, bool isCompleted) =>
            {
                var query = context.Request.Query;
                var ride = long.TryParse(query["bookingId"].FirstOrDefault() ?? query["transferBookingRequestId"].FirstOrDefault()
                    ?? query["bookingRequestId"].FirstOrDefault(), out var id) ? RideOf(context, id) : null;
                return ride == null ? NoRide() : RideMap(ride, width, height, isCompleted);
            });
        }
    }

    /// <summary>Adds a chat message to the ride and pushes TextMessage to the other side's device.</summary>
    IResult SendText(Ride ride, User from, SendTextMessageBindingModel model)
    {
        if (ride?.Driver == null)
        {
            return NoRide();
        }
        if (string.IsNullOrWhiteSpace(model.Message))
        {
            return BadRequest("The message is empty.");
        }
        var to = from == ride.Driver ? ride.Passenger : ride.Driver;
        ride.Messages.Add(new MessagingLogEntryViewModel { FromUserId = from.Id, ToUserId = to.Id, Payload = model.Message, SendDateTimeUtc = DateTime.UtcNow });
        Push(to, "TextMessage", new { ride.BookingId, FromUserId = from.Id, model.Message });
        return Results.Ok();
    }
}

/// <summary>A passenger's booking request and, once a driver accepts it, the driver booking.</summary>
class Ride
{
    public long RequestId { get; set; }
    /// <summary>The driver booking; 0 until a driver accepts the request.</summary>
    public long BookingId { get; set; }
    /// <summary>The last offer to a driver (the driver's AssignedBookingRequestId).</summary>
    public long OfferId { get; set; }
    /// <summary>The driver the request is offered to now; null when it waits for one.</summary>
    public User OfferedTo { get; set; }
    public User Passenger { get; set; }
    public User Driver { get; set; }
    public List<User> Declined { get; } = new List<User>();
    public long CategoryId { get; set; }
    public TorrizoLocationViewModel Pickup { get; set; }
    public TorrizoLocationViewModel Dropoff { get; set; }
    public PaymentMethodExtended PaymentMethod { get; set; }
    public string StripeCardId { get; set; }
    public string PayPalClientMetadataId { get; set; }
    public bool BookLater { get; set; }
    /// <summary>The pickup time as the app gives it, in the phone's local time.</summary>
    public DateTime PickupTime { get; set; }
    public DateTime Requested { get; set; }
    public DateTime? Accepted { get; set; }
    public DateTime? Arrived { get; set; }
    public DateTime? PickedUp { get; set; }
    public DateTime? DroppedOff { get; set; }
    public TorrizoBookingStatus Status { get; set; } = TorrizoBookingStatus.Created;
    public decimal EstimatedPrice { get; set; }
    public decimal? Price { get; set; }
    public string Notes { get; set; }
    public bool PromotionAccepted { get; set; }
    /// <summary>Searched for again after its driver cancelled it.</summary>
    public bool Rescheduled { get; set; }
    /// <summary>The passenger's rating of the driver, and the driver's of the passenger.</summary>
    public int? DriverRating { get; set; }
    public int? ClientRating { get; set; }
    /// <summary>Set by the console command "pay": the billing stand-in takes this booking's charges.</summary>
    public bool Chargeable { get; set; }
    public string PaymentIdentId { get; set; }
    public List<MessagingLogEntryViewModel> Messages { get; } = new List<MessagingLogEntryViewModel>();
    /// <summary>The passenger's history entry, once the ride is paid.</summary>
    public TorrizoBookingViewModel Record { get; set; }
    public bool Searching => BookingId == 0 && Status == TorrizoBookingStatus.Created;
}

/// <summary>data/fares.json: the rates per car family, the ports boats sail between, the booking rules.</summary>
class Fares
{
    public string Currency { get; set; }
    public int BookLaterMinimumBookingHours { get; set; }
    public double PortRadius { get; set; }
    public List<Port> Ports { get; set; }
    public List<FamilyRates> Families { get; set; }

    public class Port
    {
        public string Name { get; set; }
        public double Lat { get; set; }
        public double Lng { get; set; }
    }

    public class FamilyRates
    {
        public long Id { get; set; }
        public decimal BaseFare { get; set; }
        public decimal FarePerKilometer { get; set; }
        public decimal FarePerMinute { get; set; }
        public decimal MinimumFare { get; set; }
    }
}
