// Stand-in for the backend's dispatch and its driver routes (/api/TorrizoDriver/…): a request is
// offered to the nearest available, free driver of its category who has not declined it, else to
// one whose better car is promoted to that category (the passenger then accepts or declines it); a
// ride its driver cancels is searched for again, and its next driver replaces him; the
// driver (played through Rensaria.Services' IDriverService) goes online, accepts or declines,
// arrives, picks up, tracks and drops off, and each step is pushed to the passenger. A request for
// now that no driver accepts within the search time (setting search-seconds, 180 by default) ends
// in CanceledTorrizoBookingRequestNoAvailableDrivers.
using System.Globalization;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Internals;

partial class Backend
{
    /// <summary>How long a request for now waits for a driver to accept it.</summary>
    public TimeSpan SearchTime { get; set; } = TimeSpan.FromSeconds(180);

    /// <summary>On an offer, or on a ride between accepting it and dropping off its passenger.</summary>
    bool Busy(User driver) => Rides.Any(r => r.OfferedTo == driver
        || (r.Driver == driver && r.Status >= TorrizoBookingStatus.Started && r.Status <= TorrizoBookingStatus.OnRide));

    /// <summary>Offers the request to the nearest driver who can take it, or leaves it waiting for one.</summary>
    void Offer(Ride ride)
    {
        var pickup = ride.Pickup.Geography;
        ride.OfferedTo = Drivers
            .Where(d => d.Driver.Available && (d.Driver.CategoryId == ride.CategoryId || d.Driver.Promotions.Contains(ride.CategoryId))
                && !ride.Declined.Contains(d) && !Busy(d))
            .Select(d => (Driver: d, Metres: Distance(pickup.Lat, pickup.Lng, d.Driver.Lat, d.Driver.Lng)))
            .Where(d => Matches(d.Driver, ride, d.Metres))
            .OrderBy(d => d.Driver.Driver.CategoryId != ride.CategoryId)
            .ThenBy(d => d.Metres)
            .Select(d => d.Driver)
            .FirstOrDefault();
        ride.OfferId = ride.OfferedTo == null ? ride.OfferId : NextId();
    }

    /// <summary>Offers the requests still waiting for a driver, when one may have become free.</summary>
    void OfferWaiting()
    {
        foreach (var ride in Rides.Where(r => r.Searching && r.OfferedTo == null).ToList())
        {
            Offer(ride);
        }
    }

    /// <summary>Takes back the request's offer, then offers what waits for a driver (it too, if still searched for).</summary>
    void Withdraw(Ride ride)
    {
        ride.OfferedTo = null;
        OfferWaiting();
    }

    /// <summary>Ends the requests for now whose search time is up; runs in the background.</summary>
    async Task ExpireSearchesAsync()
    {
        using var timer = new PeriodicTimer(TimeSpan.FromMilliseconds(500));
        while (await timer.WaitForNextTickAsync())
        {
            await Gate.WaitAsync();
            try
            {
                foreach (var ride in Rides.Where(r => r.Searching && !r.BookLater && DateTime.UtcNow - r.Requested >= SearchTime).ToList())
                {
                    ride.Status = TorrizoBookingStatus.CancelledBySystemSearchExceeded;
                    Withdraw(ride);
                    Track(ride);
                    Push(ride.Passenger, "CanceledTorrizoBookingRequestNoAvailableDrivers", new { UserId = ride.Passenger.Id, BookingRequestId = ride.RequestId });
                }
            }
            finally
            {
                Gate.Release();
            }
        }
    }

    static void Move(DriverState driver, LatLng position, string bearing = null)
    {
        if (position != null)
        {
            (driver.Lat, driver.Lng) = (position.Lat, position.Lng);
        }
        if (double.TryParse(bearing, NumberStyles.Float, CultureInfo.InvariantCulture, out var degrees))
        {
            driver.Bearing = degrees;
        }
    }

    /// <summary>The ride as the driver sees it, under the id the driver knows it by.</summary>
    ClientBookingViewModel DriverView(Ride ride, long id) => new ClientBookingViewModel
    {
        BookingId = id, TorrizoCategory = Family(ride.CategoryId)?.Name, Name = FullName(ride.Passenger), PickupAddress = ride.Pickup.Address,
        PickupLocation = ride.Pickup.Geography, DropoffAddress = ride.Dropoff.Address, DropoffLocation = ride.Dropoff.Geography,
        PaymentMethod = ride.PaymentMethod == PaymentMethodExtended.Cash ? PaymentMethod.Cash : PaymentMethod.Auto,
        PaymentMethodExtended = ride.PaymentMethod, ClientRating = ride.Passenger.Profile.ClientProfile?.Rating,
        ClientImageUrl = ride.Passenger.Profile.PhotoUrl, ClientPhoneNumber = ride.Passenger.Identifier, Status = ride.Status.ToString(),
        PickupDateTime = TorrizoDateTimeViewModel.FromDateTime(ride.PickupTime), BookLater = ride.BookLater,
        EstimatedPrice = ride.EstimatedPrice, Notes = ride.Notes, Distance = Math.Round(Metres(ride.Pickup.Geography, ride.Dropoff.Geography)),
        Price = ride.Price, FixedPrice = true
    };

    /// <summary>
    /// Moves the caller's booking on to the next step if it is in one of the steps allowed before
    /// it, and pushes the step to the passenger.
    /// </summary>
    IResult Step(HttpContext context, long bookingId, TorrizoBookingStatus next, string push, Func<Ride, IResult> answer = null)
    {
        var driver = Caller(context);
        var ride = Rides.FirstOrDefault(r => r.Driver == driver && r.BookingId == bookingId);
        if (ride == null)
        {
            return NoRide();
        }
        if (ride.Status < TorrizoBookingStatus.Created || ride.Status >= next)
        {
            return InvalidStatus(ride);
        }
        ride.Status = next;
        Track(ride);
        Push(ride.Passenger, push, StepData(ride));
        return answer == null ? Results.Ok() : answer(ride);
    }

    public void MapDispatch(WebApplication app)
    {
        if (int.TryParse(app.Configuration["search-seconds"], out var seconds))
        {
            SearchTime = TimeSpan.FromSeconds(seconds);
        }
        _ = Task.Run(ExpireSearchesAsync);

        var drivers = Authorized(app, "/api/TorrizoDriver").AddEndpointFilter(async (context, next) =>
            Caller(context.HttpContext).Driver == null ? Results.StatusCode(403) : await next(context));
        drivers.MapPost("UpdateAvailability", async (HttpContext context) =>
        {
            var model = await Read<UpdateAvailabilityBindingModel>(context.Request);
            var driver = Caller(context);
            driver.Driver.Available = model.Available;
            Move(driver.Driver, model.Position, model.BearingInfo);
            if (!model.Available)
            {
                Rides.Where(r => r.OfferedTo == driver).ToList().ForEach(Withdraw);
            }
            OfferWaiting();
            return Json(new EndShiftResponse());
        });
        drivers.MapPost("UpdateLastKnownLocation", async (HttpContext context) =>
        {
            var model = await Read<UpdateLastKnownLocationBindingModel>(context.Request);
            Move(Caller(context).Driver, model.Position, model.BearingInfo);
            OfferWaiting();
            return Results.Ok();
        });
        drivers.MapGet("GetPendingTorrizoDriverBooking", (HttpContext context) =>
        {
            var driver = Caller(context);
            return Json(Rides.Where(r => r.OfferedTo == driver).Select(r => DriverView(r, r.OfferId)));
        });
        drivers.MapPut("AcceptBookingRequest", async (HttpContext context) =>
        {
            var model = await Read<AcceptBooking>(context.Request);
            var driver = Caller(context);
            var ride = Rides.FirstOrDefault(r => r.OfferId == model.AssignedBookingRequestId && r.Driver == null);
            if (ride?.OfferedTo != driver)
            {
                return Business("INVALID_STATUS", "The request is no longer offered to you.");
            }
            Move(driver.Driver, model.LatLng);
            ride.OfferedTo = null;
            ride.Driver = driver;
            ride.BookingId = NextId();
            ride.Accepted = DateTime.UtcNow;
            ride.Status = ride.BookLater ? TorrizoBookingStatus.Created : TorrizoBookingStatus.Started;
            Track(ride);
            Push(ride.Passenger, ride.Rescheduled && ride.BookLater ? "ChangedDriver" : "AssignedTorrizoDriverBooking", BookingData(ride));
            return Json(ride.BookingId.ToString(CultureInfo.InvariantCulture));
        });
        drivers.MapPut("DeclineBookingRequest", (HttpContext context, long assignedBookingRequestId) =>
        {
            var driver = Caller(context);
            var ride = Rides.FirstOrDefault(r => r.OfferedTo == driver && r.OfferId == assignedBookingRequestId);
            if (ride == null)
            {
                return Business("INVALID_STATUS", "The request is no longer offered to you.");
            }
            ride.Declined.Add(driver);
            Withdraw(ride);
            return Results.Ok();
        });
        drivers.MapGet("GetAcceptedTorrizoDriverBooking", (HttpContext context, long assignedBookingRequestId) =>
        {
            var driver = Caller(context);
            var ride = Rides.FirstOrDefault(r => r.Driver == driver && r.OfferId == assignedBookingRequestId);
            return ride == null ? NoRide() : Json(DriverView(ride, ride.BookingId));
        });
        drivers.MapPost("InformClientArriving", async (HttpContext context) =>
        {
            var model = await Read<ArrivingRideBindingModel>(context.Request);
            Move(Caller(context).Driver, model.LatLng);
            return Step(context, model.BookingId, TorrizoBookingStatus.OneMinuteAway, "DriverArriving");
        });
        drivers.MapPost("InformClientArrived", async (HttpContext context) =>
        {
            var model = await Read<ArrivedBindingModel>(context.Request);
            Move(Caller(context).Driver, model.LatLng);
            return Step(context, model.BookingId, TorrizoBookingStatus.Arrived, "DriverArrived", ride =>
            {
                ride.Arrived = DateTime.UtcNow;
                return Results.Ok();
            });
        });
        drivers.MapPost("ClientPickup", async (HttpContext context) =>
        {
            var model = await Read<PickupBindingModel>(context.Request);
            Move(Caller(context).Driver, model.LatLng);
            return Step(context, model.BookingId, TorrizoBookingStatus.OnRide, "StartJourney", ride =>
            {
                ride.PickedUp = DateTime.UtcNow;
                return Json(DriverView(ride, ride.BookingId));
            });
        });
        drivers.MapPost("UpdateTorrizoBookingTracking", async (HttpContext context) =>
        {
            var model = await Read<UpdateTorrizoBookingTrackingBindingModel>(context.Request);
            var driver = Caller(context);
            var ride = Rides.FirstOrDefault(r => r.Driver == driver && r.BookingId == model.BookingId);
            if (ride == null)
            {
                return NoRide();
            }
            Move(driver.Driver, model.Position, model.BearingInfo);
            return Json(ride.Status);
        });
        drivers.MapPost("ClientDropoff", async (HttpContext context) =>
        {
            var model = await Read<ClientDropoffBindingModel>(context.Request);
            var driver = Caller(context);
            var ride = Rides.FirstOrDefault(r => r.Driver == driver && r.BookingId == model.BookingId);
            if (ride == null)
            {
                return NoRide();
            }
            if (ride.Status != TorrizoBookingStatus.OnRide)
            {
                return InvalidStatus(ride);
            }
            Move(driver.Driver, model.DropoffLatLng);
            ride.DroppedOff = DateTime.UtcNow;
            ride.Price = ride.EstimatedPrice + (model.ExtraFees ?? 0);
            Settle(ride, context.Request, false);
            OfferWaiting();
            return Json(new TorrizoDriverBookingSummaryViewModel { BookingId = ride.BookingId, Price = Money(ride.Price), Currency = Fares.Currency });
        });
        drivers.MapPost("CancelTorrizoBooking", async (HttpContext context) =>
        {
            var model = await Read<CancellationBindingModel>(context.Request);
            var driver = Caller(context);
            var ride = Rides.FirstOrDefault(r => r.Driver == driver && r.BookingId == model.BookingId);
            if (ride == null)
            {
                return NoRide();
            }
            if (ride.Status < TorrizoBookingStatus.Created || ride.Status > TorrizoBookingStatus.Arrived)
            {
                return InvalidStatus(ride);
            }
            // The request is searched for again without this driver; its next driver replaces him.
            Push(ride.Passenger, "CanceledTorrizoBooking", new CanceledTorrizoBookingModel
            {
                UserId = ride.Passenger.Id, DriverName = driver.Profile.FirstName, BookingId = ride.BookingId, BookingRequestId = ride.RequestId,
                Rescheduled = true, BookLater = ride.BookLater, BookingStatus = TorrizoBookingStatus.CancelledByDriver.ToString(),
                BookingRequestStatus = TorrizoBookingStatus.Created.ToString()
            });
            ride.Declined.Add(driver);
            (ride.Driver, ride.BookingId, ride.Status, ride.Requested, ride.Rescheduled) = (null, 0, TorrizoBookingStatus.Created, DateTime.UtcNow, true);
            Track(ride);
            Offer(ride);
            OfferWaiting();
            return Results.Ok();
        });
        drivers.MapPost("CancelTorrizoBookingClientNoShow", async (HttpContext context) =>
        {
            var model = await Read<CancellationBindingModel>(context.Request);
            var driver = Caller(context);
            var ride = Rides.FirstOrDefault(r => r.Driver == driver && r.BookingId == model.BookingId);
            if (ride == null)
            {
                return NoRide();
            }
            if (ride.Status != TorrizoBookingStatus.Arrived)
            {
                return InvalidStatus(ride);
            }
            var configuration = Configuration;
            var wait = ride.BookLater
                ? configuration.DriverBookingCancelationPeriodInMinutesForClientNoShowLater
                : configuration.DriverBookingCancelationPeriodInMinutesForClientNoShowNow;
            ride.Status = DateTime.UtcNow - ride.Arrived >= TimeSpan.FromMinutes(wait)
                ? TorrizoBookingStatus.CancelledByDriverNoClientWithFee
                : TorrizoBookingStatus.CancelledByDriverNoClient;
            Track(ride);
            Push(ride.Passenger, "CancelledByDriverNoClient", StepData(ride));
            OfferWaiting();
            return Results.Ok();
        });
        drivers.MapPut("RateTorrizoBooking", async (HttpContext context) =>
        {
            var model = await Read<TorrizoRatingModel>(context.Request);
            var driver = Caller(context);
            var ride = Rides.FirstOrDefault(r => r.Driver == driver && r.BookingId == model.BookingId);
            var refused = RatingRefused(ride, model);
            if (refused != null)
            {
                return refused;
            }
            ride.ClientRating = model.Rating;
            ride.Passenger.Profile.ClientProfile = new ClientProfileViewModel
            {
                Rating = (decimal)Rides.Where(r => r.Passenger == ride.Passenger && r.ClientRating != null).Average(r => r.ClientRating.Value)
            };
            return Results.Ok();
        });
        drivers.MapPost("SendTextMessage", async (HttpContext context) =>
        {
            var model = await Read<SendTextMessageBindingModel>(context.Request);
            var driver = Caller(context);
            return SendText(Rides.FirstOrDefault(r => r.Driver == driver && r.BookingId == model.BookingId), driver, model);
        });
    }
}
