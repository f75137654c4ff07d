// Stand-in for the backend's driver history and statistics (/api/TorrizoDriver/…), computed from
// the rides it holds: the driver's past jobs (paged, newest first) and one job's details, the jobs
// whose pickup falls in a date range, and the figures of a week (ISO week ids such as 2026-W50) or
// of today: earnings after the fleet's commission (data/drivers.json), trips, hours online in
// shifts, calls accepted and declined, and the passengers' ratings of the driver. Days are UTC.
using System.Globalization;
using System.Text.RegularExpressions;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Internals;

partial class Backend
{
    static bool Paid(Ride ride) => ride.Status >= TorrizoBookingStatus.FinishedUnpaid;

    /// <summary>The driver's share of a paid ride's fare.</summary>
    decimal Earned(Ride ride) => Paid(ride) ? Math.Round((ride.Price ?? 0) * (100 - DriverApp.CommissionPercentage) / 100, 2) : 0;

    /// <summary>The driver's jobs that are over (dropped off or cancelled), newest first.</summary>
    IEnumerable<Ride> Jobs(User driver) =>
        Rides.Where(r => r.Driver == driver && (r.DroppedOff != null || r.Status < 0)).OrderByDescending(r => r.DroppedOff ?? r.Accepted);

    /// <summary>When the passenger was, or is to be, picked up, in UTC.</summary>
    static DateTime PickupUtc(Ride ride) => (ride.PickedUp ?? ride.PickupTime).ToUniversalTime();

    static string WeekId(DateTime day) => $"{ISOWeek.GetYear(day)}-W{ISOWeek.GetWeekOfYear(day):00}";

    static TorrizoDateTime Stamp(DateTime? time) => time == null ? null : new TorrizoDateTime
    {
        Date = time.Value.ToUniversalTime().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
        Time = time.Value.ToUniversalTime().ToString("HH:mm", CultureInfo.InvariantCulture)
    };

    static HistoryLocation HistoryPlace(TorrizoLocationViewModel place) =>
        new HistoryLocation { PlaceId = place.PlaceId, Name = place.Name, Address = place.Address, Geography = place.Geography };

    HistoryViewModel HistoryView(Ride ride) => new HistoryViewModel
    {
        UId = ride.BookingId.ToString(CultureInfo.InvariantCulture), Type = ride.BookLater ? "BookLater" : "BookNow",
        PickupDateTime = Stamp(ride.PickedUp), PickupLocation = HistoryPlace(ride.Pickup), DropoffDateTime = Stamp(ride.DroppedOff),
        DropoffLocation = HistoryPlace(ride.Dropoff), Fare = Money(ride.Price), Earnings = Money(Earned(ride)),
        CarInfo = $"{ride.Driver.Driver.Car} {ride.Driver.Driver.RegistrationNo}", ImageUrl = ride.Passenger.Profile.PhotoUrl
    };

    JobHistoryViewModel ScheduleView(Ride ride) => new JobHistoryViewModel
    {
        UId = ride.BookingId.ToString(CultureInfo.InvariantCulture), Type = ride.BookLater ? "BookLater" : "BookNow",
        PickupDateTime = TorrizoDateTimeViewModel.FromDateTime(PickupUtc(ride)), PickupLocation = ride.Pickup,
        DropoffDateTime = ride.DroppedOff == null ? null : TorrizoDateTimeViewModel.FromDateTime(ride.DroppedOff.Value),
        DropoffLocation = ride.Dropoff,
        Fare = Money(ride.Price ?? ride.EstimatedPrice), Earnings = Money(Earned(ride)), CarInfo = ride.Driver.Driver.Car,
        ImageUrl = ride.Passenger.Profile.PhotoUrl, Status = ride.Status, RegistrationNo = ride.Driver.Driver.RegistrationNo,
        FirstName = ride.Passenger.Profile.FirstName, PaymentMethod = ride.PaymentMethod, Distance = Math.Round(Driven(ride))
    };

    /// <summary>The driver's figures for the days from start: earnings and trips per day, hours in shifts, calls and ratings.</summary>
    StatisticsViewModel Statistics(User driver, DateTime start, int days, string week, string previous, string next)
    {
        var end = start.AddDays(days);
        var paid = Rides.Where(r => r.Driver == driver && Paid(r)).ToList();
        var perDay = Enumerable.Range(0, days).Select(i => paid.Where(r => r.DroppedOff?.Date == start.AddDays(i)).ToList()).ToList();
        var trips = perDay.Sum(d => d.Count);
        var total = perDay.Sum(d => d.Sum(Earned));
        var hours = _shifts.Where(s => s.Driver == driver)
            .Sum(s => Math.Max(0, (new[] { s.Ended ?? DateTime.UtcNow, end }.Min() - new[] { s.Began, start }.Max()).TotalHours));
        var ratings = Rides.Where(r => r.Driver == driver && r.DriverRating != null).Select(r => r.DriverRating.Value).ToList();
        return new StatisticsViewModel
        {
            Earnings = new StatisticsViewModel.EarningsViewModel
            {
                CurrencyFormat = Fares.Currency, Earnings = Money(total), HoursOnline = Math.Round((decimal)hours, 2), TripsCompleted = trips,
                AvgEarningsPerRide = Money(trips == 0 ? 0 : Math.Round(total / trips, 2)), Week = week, PrevWeekId = previous, NextWeekId = next,
                PerDay = perDay.Select(d => d.Sum(Earned)).ToArray(), TripsPerDay = perDay.Select(d => d.Count).ToArray(),
                AverageEarningsPerRidePerDay = perDay.Select(d => d.Count == 0 ? 0 : Math.Round(d.Sum(Earned) / d.Count, 2)).ToArray()
            },
            Ratings = new StatisticsViewModel.RatingsViewModel
            {
                Driver = new StatisticsViewModel.RatingsViewModel.DriverViewModel
                {
                    CurrentRating = ratings.Count == 0 ? 0 : Math.Round((decimal)ratings.Average(), 2), LifeTimeTrips = paid.Count,
                    AcceptedCalls = Rides.Count(r => r.Driver == driver).ToString(CultureInfo.InvariantCulture),
                    RejectedCalls = Rides.Count(r => r.Declined.Contains(driver)).ToString(CultureInfo.InvariantCulture),
                    PerRaitngIndex = Enumerable.Range(1, 5).Select(stars => ratings.Count(r => r == stars)).ToArray()
                }
            }
        };
    }

    public void MapDriverHistory(WebApplication app)
    {
        var drivers = DriverRoutes(app);
        drivers.MapGet("GetJobsHistory", (HttpContext context, int skipCount, int takeCount) =>
            Json(Jobs(Caller(context)).Skip(skipCount).Take(takeCount).Select(HistoryView)));
        drivers.MapGet("GetJobHistotyDetails", (HttpContext context, string uid) =>
        {
            var ride = Jobs(Caller(context)).FirstOrDefault(r => r.BookingId.ToString(CultureInfo.InvariantCulture) == uid);
            return ride == null ? BadRequest("No such job.") : Json(HistoryView(ride));
        });
        drivers.MapGet("GetJobsSchedule", (HttpContext context, DateTime fromDateUtc, DateTime toDateUtc) =>
        {
            var (from, to) = (fromDateUtc.ToUniversalTime(), toDateUtc.ToUniversalTime());
            if (from > to)
            {
                return BadRequest("The range ends before it starts.");
            }
            var driver = Caller(context);
            return Json(Rides.Where(r => r.Driver == driver && PickupUtc(r) >= from && PickupUtc(r) <= to).OrderBy(PickupUtc).Select(ScheduleView));
        });
        drivers.MapGet("GetStatistics", (HttpContext context, string weekId) =>
        {
            var match = Regex.Match(weekId ?? WeekId(DateTime.UtcNow), @"^(\d{4})-W(\d{2})$");
            var (year, week) = match.Success ? (int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value)) : (0, 0);
            if (year < 1 || year > 9998 || week < 1 || week > ISOWeek.GetWeeksInYear(year))
            {
                return BadRequest("No such week.");
            }
            var monday = ISOWeek.ToDateTime(year, week, DayOfWeek.Monday);
            var days = string.Format(CultureInfo.InvariantCulture, "{0:d MMM} - {1:d MMM yyyy}", monday, monday.AddDays(6));
            return Json(Statistics(Caller(context), monday, 7, days, WeekId(monday.AddDays(-7)), WeekId(monday.AddDays(7))));
        });
        drivers.MapGet("GetTodayStatistics", (HttpContext context) =>
        {
            var today = DateTime.UtcNow.Date;
            return Json(Statistics(Caller(context), today, 1, today.ToString("d MMM yyyy", CultureInfo.InvariantCulture), null, null));
        });
    }
}
