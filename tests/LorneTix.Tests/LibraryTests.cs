using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Rensaria.Services;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Exceptions;
using Rensaria.Services.Internals;
using Rensaria.Services.Models;
using Xunit;

#pragma warning disable CS0612 // the library marks some of these calls obsolete
namespace LorneTix.Tests
{
    /// <summary>
    /// The library's calls that no page makes, through ApiServices against the backend stand-in:
    /// the driver's shift, rides booked for later, history and statistics, trip and client data,
    /// settings and matching radius, the phone-number codes, and the rest of the client side.
    /// </summary>
    public class LibraryTests
    {
        [Fact]
        public async Task A_shift_begins_in_a_car_with_an_inspection_and_its_picture_and_ends_with_its_figures()
        {
            using var server = new RideTests.StandIn();
            IDriverService driver = await server.SignIn("+306910000001", "driver1");
            // The seeded driver may drive two cars, tasks 501 and 507. Neither has online hours
            // before a shift begins.
            Assert.Equal(new long[] { 501, 507 }, (await driver.GetAvailableShiftCars()).Select(c => c.TorrizoTaskId));
            Assert.Null(await driver.GetHoursOnline(507));

            // BeginShift returns the id of the inspection opened for the car.
            var inspectionId = await driver.BeginShift(507);
            // While the shift in 507 is running, beginning one in 501 is refused with a status
            // code.
            Assert.Equal("INVALID_STATUS", (await Assert.ThrowsAsync<BusinessException>(() => driver.BeginShift(501))).StatusCode);
            // A reading of 100 km is refused, while 23150 is accepted. EndShift later reports
            // 23115 as the previous reading.
            await Assert.ThrowsAsync<ClientException>(() => driver.UpdateInspection(new CarInspectionBindingModel { CarInspectionId = inspectionId, Kilometers = 100 }));
            await driver.UpdateInspection(new CarInspectionBindingModel { CarInspectionId = inspectionId, Kilometers = 23150, Fuel = 0.5m });
            var picture = Path.GetTempFileName();
            // The four bytes are the start of the PNG signature, which is enough for the upload to
            // be stored and returned.
            File.WriteAllBytes(picture, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' });
            var inspection = await driver.UploadInspectionImage(inspectionId, "Front", new FileInfo(picture), "image/png");
            Assert.Equal(File.ReadAllBytes(picture), await server.Http.GetByteArrayAsync(inspection.FrontImage));
            File.Delete(picture);
            var car = (await driver.GetAvailableShiftCars()).Single(c => c.TorrizoTaskId == 507);
            Assert.Equal((TorrizoTaskStatus.Started, inspectionId, 23150), (car.TorrizoTaskStatus, car.CarInspectionId, car.Kilometers));
            Assert.NotNull(await driver.GetHoursOnline(507));

            var end = await driver.EndShift(507);
            // Ending the shift reports no jobs and opens a new inspection whose id is one above
            // the shift's first.
            Assert.Equal((23115, 0L, inspectionId + 1), (end.PreviousKilometers, end.JobsCompleted, end.CarInspectionId));
            Assert.Equal(TorrizoTaskStatus.Ended, (await driver.GetAvailableShiftCars()).Single(c => c.TorrizoTaskId == 507).TorrizoTaskStatus);
        }

        [Fact]
        public async Task A_ride_booked_for_later_is_offered_as_the_driver_chooses_and_starts_with_a_push_to_the_passenger()
        {
            using var server = new RideTests.StandIn(prepareData: WithoutPromotions);
            // The "passenger" label is the one Pushes reads below, to list what this session was
            // sent.
            IClientService client = await server.SignIn("+306900000001", "secret1", "passenger");
            IDriverService driver = await server.SignIn("+306910000001", "driver1");
            // While the driver declines book-later rides, a later ride is not offered as
            // undecided.
            await driver.UpdateAssignBookLaterRides(false);
            Assert.False(await driver.GetAssignBookLaterRides());
            // A cash request for later, with 180 as its second argument.
            var request = await client.AddTorrizoDriverBookingRequest(RideTests.Request(PaymentMethodExtended.Cash, 180));
            Assert.Empty(await driver.GetUndecidedUpcomingTorrizoDriverBookingRequest());

            await driver.UpdateAssignBookLaterRides(true);
            var undecided = Assert.Single(await driver.GetUndecidedUpcomingTorrizoDriverBookingRequest());
            Assert.Equal(request.Id, undecided.BookingId);
            // Accepting uses the assignment id, not the request id, and returns the new booking's
            // id.
            var bookingId = long.Parse(await driver.AcceptBookingRequest(new AcceptBooking { AssignedBookingRequestId = undecided.AssignedBookingId }));
            Assert.Equal(bookingId, Assert.Single(await driver.GetUpcomingTorrizoDriverBooking()).BookingId);
            // Starting by the request id is refused; only the booking id starts the ride.
            await Assert.ThrowsAsync<ClientException>(() => driver.StartBookLaterRide(new StartBookLaterRideBindingModel { BookingId = request.Id }));
            await driver.StartBookLaterRide(new StartBookLaterRideBindingModel { BookingId = bookingId });
            Assert.Empty(await driver.GetUpcomingTorrizoDriverBooking());
            var status = await client.GetClientStatus();
            // The passenger's status now points at the started booking.
            Assert.Equal(("TorrizoBooking", bookingId, "Started"), (status.ResourceType, status.ResourceId, status.Status));
            await driver.InformClientArriving(new ArrivingRideBindingModel { BookingId = bookingId });
            // The passenger must have received exactly these pushes, in this order: two
            // assignments, then the arriving notice.
            Assert.Equal(new[] { "AssignedTorrizoDriverBooking", "AssignedTorrizoDriverBooking", "DriverArriving" },
                (await server.Pushes("passenger")).Select(p => p.Type));
        }

        [Fact]
        public async Task History_schedule_and_statistics_come_from_the_driver_s_rides_and_shifts()
        {
            using var server = new RideTests.StandIn();
            IClientService client = await server.SignIn("+306900000001", "secret1");
            IDriverService driver = await server.SignIn("+306910000001", "driver1");
            await driver.BeginShift(501);
            // The shift in 501 is running, so both rides count towards it and towards the
            // statistics.
            var (first, fare) = await Ride(client, driver);
            // The second ride adds 2 in extra fees. Ride subtracts them, so both returned fares
            // are equal.
            var (second, _) = await Ride(client, driver, 2);
            await client.RateTorrizoBooking(first, 5);

            // The history lists the newest job first.
            Assert.Equal(new[] { second, first }.Select(id => id.ToString()), (await driver.GetJobsHistory(0, 10)).Select(j => j.UId));
            // With 1 and 5 as arguments, only the older ride comes back.
            Assert.Equal(first.ToString(), Assert.Single(await driver.GetJobsHistory(1, 5)).UId);
            var details = await driver.GetJobHistotyDetails(first.ToString());
            Assert.Equal(fare.ToString("F2", CultureInfo.InvariantCulture), details.Fare);
            // Earnings are 80% of the fare rounded to cents; a fare of 15.00 gives 12.00. Both are
            // written with two decimals in the invariant culture.
            Assert.Equal(Math.Round(fare * 0.8m, 2).ToString("F2", CultureInfo.InvariantCulture), details.Earnings);
            await Assert.ThrowsAsync<ClientException>(() => driver.GetJobHistotyDetails("42"));
            // A window of an hour either side of now holds both rides; tomorrow's window holds
            // none.
            Assert.Equal(2, (await driver.GetJobsSchedule(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(1))).Count);
            Assert.Empty(await driver.GetJobsSchedule(DateTime.UtcNow.AddDays(1), DateTime.UtcNow.AddDays(2)));

            var week = await driver.GetStatistics(null);
            // Two trips this week, the per-day counts summing to 2, and a current rating of 5 from
            // the single rating given.
            Assert.Equal((2, 2, 5m), (week.Earnings.TripsCompleted, week.Earnings.TripsPerDay.Sum(), week.Ratings.Driver.CurrentRating));
            // Five counters, one per star value, with the one rating counted in the last.
            Assert.Equal(new[] { 0, 0, 0, 0, 1 }, week.Ratings.Driver.PerRaitngIndex);
            Assert.Equal(week.Earnings.Earnings, (await driver.GetTodayStatistics()).Earnings.Earnings);
            Assert.Equal(0, (await driver.GetStatistics(week.Earnings.NextWeekId)).Earnings.TripsCompleted);
            await Assert.ThrowsAsync<ClientException>(() => driver.GetStatistics("2026-W99"));
            var end = await driver.EndShift(501);
            // Cash collected is both fares plus the 2 in extra fees: with a fare of 15.00, that is
            // 32.00.
            Assert.Equal((2L, 2 * fare + 2), (end.JobsCompleted, end.Cash));
        }

        [Fact]
        public async Task Trip_route_and_client_data_are_kept_on_the_ride_and_issues_are_reported_against_it()
        {
            using var server = new RideTests.StandIn();
            IClientService client = await server.SignIn("+306900000001", "secret1");
            IDriverService driver = await server.SignIn("+306910000001", "driver1");
            await client.AddTorrizoDriverBookingRequest(RideTests.Request(PaymentMethodExtended.Cash));
            var bookingId = await RideTests.Accept(driver);

            // The uploaded trip position becomes the driver's last known location, and the
            // accepted ride does not mark the driver busy.
            await driver.UploadTripData(bookingId, new List<TripPosition> { new TripPosition { Latitude = 37.97, Longitude = 23.72, DateTime = DateTimeOffset.UtcNow } });
            var status = Assert.Single(await driver.GetDriverStatus());
            Assert.Equal((37.97, false), (status.LastKnownLocation.Lat, status.Busy));
            // Points that do not parse as an encoded route are refused.
            await Assert.ThrowsAsync<ClientException>(() => driver.UploadRideData(new UpdateRideDataBindingModel { BookingId = bookingId, Points = "not a route" }));
            await driver.UploadRideData(new UpdateRideDataBindingModel { BookingId = bookingId, Points = "{axfFouzoCja@n{An}@~{BnoBjmI" });
            // The stored route sets the job's distance in the schedule.
            Assert.Equal(8610, Assert.Single(await driver.GetJobsSchedule(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(1))).Distance);

            // The second update sets only Sex. The read-back shows that it keeps the Age and
            // PassportId stored by the first.
            await driver.UpdateClientData(new ClientDataViewModel { TorrizoBookingId = bookingId, Age = 34, PassportId = "AB1234567" });
            await driver.UpdateClientData(new ClientDataViewModel { TorrizoBookingId = bookingId, Sex = "Female" });
            // An age of 150 is refused.
            await Assert.ThrowsAsync<ClientException>(() => driver.UpdateClientData(new ClientDataViewModel { TorrizoBookingId = bookingId, Age = 150 }));
            var data = await driver.GetClientData(bookingId);
            Assert.Equal((34, "Female", "AB1234567"), (data.Age, data.Sex, data.PassportId));

            var issue = (await driver.GetAvailableJobIssues()).First();
            // An issue id not in the list is refused.
            await Assert.ThrowsAsync<ClientException>(() => driver.ReportJobIssue(new ReportIssueViewModel { JobUId = bookingId.ToString(), IssueId = 99 }));
            await driver.ReportJobIssue(new ReportIssueViewModel { JobUId = bookingId.ToString(), IssueId = issue.Id, Message = "Waited ten minutes" });
            await ServerSays(server, $"issue on job {bookingId} from +306910000001: {issue.Text}: Waited ten minutes");
        }

        [Fact]
        public async Task Dispatch_offers_a_driver_only_requests_within_the_driver_s_matching_radius()
        {
            using var server = new RideTests.StandIn(prepareData: WithoutPromotions);
            IClientService client = await server.SignIn("+306900000001", "secret1");
            IDriverService driver = await server.SignIn("+306910000001", "driver1");
            Assert.Equal("3.2.0", await driver.GetDriverAppVersion());
            var settings = await driver.GetTorrizoDriverSettigs();
            Assert.Equal(("15", "5", 20), (settings.CancelationPeriodLater.Value, settings.CancelationPeriodNow.Value, settings.MaximumExtraFees.Value));
            // No matching radius is set at first, so none is returned.
            Assert.Null(await driver.GetMatchingRadius());
            // One above the allowed maximum is refused.
            await Assert.ThrowsAsync<ClientException>(async () => await driver.SetMatchingRadius((await driver.GetMaximumAllowedMatchingRadius()).Value + 1));

            await driver.SetMatchingRadius(5000);
            // The driver is placed at Piraeus's coordinates, so whether the request is offered
            // depends on the radius.
            await driver.UpdateLastKnownLocation(new UpdateLastKnownLocationBindingModel { Position = new LatLng { Lat = 37.9420, Lng = 23.6465 } });
            await client.AddTorrizoDriverBookingRequest(RideTests.Request(PaymentMethodExtended.Cash));
            // With 5000 the request lies outside the radius and is not offered.
            Assert.Empty(await driver.GetPendingTorrizoDriverBooking());
            await driver.SetMatchingRadius(10000);
            // Widening the radius offers the same request without a new booking.
            Assert.Single(await driver.GetPendingTorrizoDriverBooking());
            Assert.Equal(10000, await driver.GetMatchingRadius());

            var pricing = await driver.GetPricingData(new LatLng { Lat = 37.98, Lng = 23.73 });
            // Prices for the point come from the Athens fleet location, where service family 1 has
            // a base fare of 3.50.
            Assert.Equal(("Athens", 3.50m), (pricing.FleetLocation.Name, pricing.TorrizoServicePriceList.Single(p => p.CarServiceFamilyId == 1).BaseFare));
            // A point in no fleet location has no pricing and is refused.
            await Assert.ThrowsAsync<ClientException>(() => driver.GetPricingData(new LatLng { Lat = 35.34, Lng = 25.13 }));
        }

        [Fact]
        public async Task Codes_on_the_console_confirm_and_change_a_number_reset_a_password_and_verify_a_registration()
        {
            using var server = new RideTests.StandIn();
            var driver = await server.SignIn("+306910000001", "driver1");
            // With no earlier request id, a new confirmation is started, and its request id is
            // returned.
            var confirmation = await driver.ResendPhoneNumberConfirmation(null);
            var code = await Code(server, "+306910000001");
            // Picks a six-digit code sure to differ from the real one.
            var wrong = code == "000000" ? "000001" : "000000";
            var model = new ConfirmPhoneNumberBindingModel { UserId = driver.UserId, RequestId = confirmation, Code = wrong };
            // A wrong code fails with a status code, and the model can then be retried with the
            // right one.
            Assert.Equal("NEXMO_16", (await Assert.ThrowsAsync<BusinessException>(() => driver.ConfirmPhoneNumber(model))).StatusCode);
            model.Code = code;
            await driver.ConfirmPhoneNumber(model);
            Assert.True((await driver.GetUserProfile(false)).PhoneNumberConfirmed);

            var passenger = await server.SignIn("+306900000001", "secret1");
            var change = new ChangePhoneNumberBindingModel { CountryCode = "+30", PhoneNumber = "6900000009" };
            // The change request returns the id that the resend and the change itself use.
            change.RequestId = await passenger.ChangePhoneNumberRequest(change);
            // Resending at once is refused with a status code.
            Assert.Equal("NEXMO_10", (await Assert.ThrowsAsync<BusinessException>(() => passenger.ResendPhoneNumberConfirmation(change.RequestId))).StatusCode);
            change.Code = await Code(server, "+306900000009");
            await passenger.ChangePhoneNumber(change);
            await passenger.RefreshToken();
            Assert.Equal("6900000009", (await passenger.GetUserProfile(false)).PhoneNumber);

            var reset = new ResetPasswordBindingModel { EmailOrPhoneNumber = "+306900000009", Password = "secret9", ConfirmPassword = "secret9" };
            // The reset code goes to the changed number, which has already received the change
            // code.
            reset.RequestId = await passenger.SmsForgotPassword("eleni@example.com");
            var resend = new SmsResendForgotPasswordCodeBindingModel { PhoneNumberWithCountryCode = "+306900000009", RequestId = reset.RequestId };
            Assert.Equal("NEXMO_10", (await Assert.ThrowsAsync<BusinessException>(() => passenger.SmsResendForgotPasswordCode(resend))).StatusCode);
            // The reset code is therefore the second code shown for that number.
            reset.Code = await Code(server, "+306900000009", 2);
            await passenger.VerifyCheck(new VerifyCheckBindingModel { RequestId = reset.RequestId, Code = reset.Code, Reason = VerifyRequestReason.ForgotPassword });
            await passenger.SmsResetPassword(reset);
            // Signing in with the new password shows that the reset took effect.
            await server.SignIn("+306900000009", "secret9");

            // Starting a registration for an unused number sends it a code and returns the model
            // that the later steps fill in.
            var registration = await passenger.CheckAndInitiateRegistration("+30", "6900000077");
            code = await Code(server, "+306900000077");
            registration.ConfirmationCode = code == "000000" ? "000001" : "000000";
            // The wrong code is refused, and the same model is then sent with the right one.
            await Assert.ThrowsAsync<BusinessException>(() => passenger.VerifyCode(registration));
            registration.ConfirmationCode = code;
            // VerifyCode returns the model to complete, which ClientRegistrationEnd takes once the
            // name and passwords are set.
            registration = await passenger.VerifyCode(registration);
            (registration.FirstName, registration.Password, registration.ConfirmPassword) = ("Dimitra", "secret7", "secret7");
            await passenger.ClientRegistrationEnd(registration);
            // The new account signs in, and its profile carries the first name given at
            // registration.
            Assert.Equal("Dimitra", (await (await server.SignIn("+306900000077", "secret7")).GetUserProfile(false)).FirstName);
        }

        [Fact]
        public async Task The_client_s_last_drop_offs_favourites_services_ride_map_logs_and_the_driver_s_messages()
        {
            using var server = new RideTests.StandIn();
            var passenger = await server.SignIn("+306900000001", "secret1");
            IClientService client = passenger;
            IDriverService driver = await server.SignIn("+306910000001", "driver1");
            var request = await client.AddTorrizoDriverBookingRequest(RideTests.Request(PaymentMethodExtended.Cash));
            var bookingId = await RideTests.Accept(driver);
            await ((IMessagingService)driver).SendTextMessageAsDriver(bookingId, "At the corner");
            // A message for an unknown booking is refused.
            await Assert.ThrowsAsync<ClientException>(() => ((IMessagingService)driver).SendTextMessageAsDriver(42, "At the corner"));
            Assert.Equal("At the corner", Assert.Single(await passenger.GetMessagingLogFromBookingId(bookingId)).Payload);
            // Before any drop-off there are no last drop-off locations.
            Assert.Empty(await client.GetLastDropoffLocations());
            await driver.ClientPickup(new PickupBindingModel { BookingId = bookingId });
            await driver.ClientDropoff(new ClientDropoffBindingModel { BookingId = bookingId });
            // After the drop-off, the one entry is the request's drop-off address.
            Assert.Equal(RideTests.Request(PaymentMethodExtended.Cash).DropoffLocation.Address, Assert.Single(await client.GetLastDropoffLocations()).Address);

            var home = await client.CreateFavoriteAddress(new FavoriteAddressBindingModel { Type = FavoriteAddressType.Home, Address = "Home", LatLng = new LatLng() });
            // The update changes both type and address of the favourite just created, and a second
            // address is not added.
            await client.UpdateFavoriteAddress(new FavoriteAddressViewModel { Id = home.Id, Type = FavoriteAddressType.Work, Address = "Office", LatLng = new LatLng() });
            // An update naming an unknown id is refused.
            await Assert.ThrowsAsync<ClientException>(() => client.UpdateFavoriteAddress(new FavoriteAddressViewModel { Id = 42, LatLng = new LatLng() }));
            Assert.Equal("Office", Assert.Single(await client.GetFavoriteAddresses()).Address);

            var route = RideTests.Request(PaymentMethodExtended.Cash);
            // Category 1 must be offered for the route with a positive estimated price.
            Assert.Contains((await passenger.GetAvailableServices(DateTime.Now, route.PickupLocation, route.DropoffLocation)), c => c.Id == 1 && c.EstimatedPrice > 0);
            var map = await passenger.GetStaticMapForRideFromBookingRequestId(request.Id, 30, 20, true);
            // The map is returned as image bytes starting with the PNG signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, map.Take(4));
            await Assert.ThrowsAsync<ClientException>(() => passenger.GetStaticMapForRideFromBookingRequestId(42, 30, 20, true));
            await passenger.LogExternal("map opened twice");
            // A blank log line is refused.
            await Assert.ThrowsAsync<ClientException>(() => passenger.LogExternal(" "));
            await ServerSays(server, "log from +306900000001: map opened twice");
            var pending = await passenger.GetPendingNotification(AppType.Passenger, "Android", DateTime.UtcNow.AddHours(-1));
            // Any DriverArriving entries are left out of the comparison. The remaining types must
            // have been stored since an hour ago, in this order.
            Assert.Equal(new[] { "AssignedTorrizoDriverBooking", "TextMessage", "StartJourney", "CompletedTorrizoBooking" }, pending.Select(n => n.Type).Where(t => t != "DriverArriving"));
            // A start time in the future yields no notifications.
            Assert.Empty(await passenger.GetPendingNotification(AppType.Passenger, "Android", DateTime.UtcNow.AddHours(1)));
        }

        [Fact]
        public async Task Cards_added_through_Stripe_s_tokens_are_listed_one_is_made_the_default_and_PayPal_s_account_is_read()
        {
            using var server = new RideTests.StandIn();
            IAccountService account = await server.SignIn("+306900000001", "secret1");

            await account.AddCard(await CardToken(server.Url, account, "4242424242424242"));
            var second = await account.AddCard(await CardToken(server.Url, account, "5555555555554444"));
            await account.UpdateDefaultCard(second.Id);
            await Assert.ThrowsAsync<ClientException>(() => account.UpdateDefaultCard("card_unknown"));

            // Cards are listed in the order they were added, with only the second marked as the
            // default.
            Assert.Equal(new[] { ("4242", false), ("4444", true) }, (await account.GetCards()).Select(c => (c.Last4, c.IsDefault)));
            // Reading the PayPal account fails until a token has been set.
            await Assert.ThrowsAsync<ClientException>(() => account.GetPayPalUserInfo());
            await account.SetPayPalToken("consent-code");
            Assert.Contains("eleni@example.com", await account.GetPayPalUserInfo());
        }

        /// <summary>Only drivers of a request's own category take it, so one driver's choices decide.</summary>
        /// <summary>A one-use token of the stand-in's Stripe for a card, asked for with the publishable key.</summary>
        internal static async Task<string> CardToken(string serverUrl, IAccountService account, string number)
        {
            using var http = new System.Net.Http.HttpClient();
            // The publishable key comes back with surrounding quotes, which are trimmed before it
            // is used as the bearer token.
            http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", (await account.GetPublishableApiKey()).Trim('"'));
            // Posts Stripe-style form fields for the card number, expiry and CVC to the token
            // endpoint.
            var reply = await http.PostAsync(serverUrl + "/v1/tokens", new System.Net.Http.FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["card[number]"] = number, ["card[exp_month]"] = "12", ["card[exp_year]"] = "2030", ["card[cvc]"] = "123"
            }));
            // The token's id is the "id" property of the JSON reply.
            return Newtonsoft.Json.Linq.JObject.Parse(await reply.Content.ReadAsStringAsync())["id"].ToString();
        }

        /// <summary>
        /// Removes the Promotions property from every user's Driver object in users.json. Users
        /// without a Driver object are skipped by OfType.
        /// </summary>
        private static void WithoutPromotions(string data) =>
            RideTests.Edit(data, "users.json", users => users.Select(u => u["Driver"]).OfType<Newtonsoft.Json.Linq.JObject>().ToList().ForEach(d => d.Remove("Promotions")));

        /// <summary>A cash ride from Syntagma to Piraeus, requested, accepted and dropped off: its booking id and fare.</summary>
        private static async Task<(long BookingId, decimal Fare)> Ride(IClientService client, IDriverService driver, decimal extraFees = 0)
        {
            await client.AddTorrizoDriverBookingRequest(RideTests.Request(PaymentMethodExtended.Cash));
            var bookingId = await RideTests.Accept(driver);
            await driver.ClientPickup(new PickupBindingModel { BookingId = bookingId });
            var summary = await driver.ClientDropoff(new ClientDropoffBindingModel { BookingId = bookingId, ExtraFees = extraFees });
            // The price is parsed in the invariant culture, and the extra fees are taken off: a
            // price of 17.00 with 2 in extras returns 15.00.
            return (bookingId, decimal.Parse(summary.Price, CultureInfo.InvariantCulture) - extraFees);
        }

        /// <summary>Waits for the line on the server's console.</summary>
        private static async Task ServerSays(RideTests.StandIn server, string line)
        {
            // Polls up to 50 times at 100 ms, about five seconds, because the console line can
            // appear after the call returns.
            for (var i = 0; i < 50 && !server.Output.Contains(line); i++)
            {
                await Task.Delay(100);
            }
            // Fails with the console output if the line never appeared.
            Assert.Contains(line, server.Output);
        }

        /// <summary>The nth SMS code the server's console shows for the number.</summary>
        private static async Task<string> Code(RideTests.StandIn server, string number, int nth = 1)
        {
            // Escaping keeps the "+" of the number literal in the pattern.
            var pattern = new Regex("SMS to " + Regex.Escape(number) + @": your code is (\d+)");
            // Waits until at least nth codes have been printed for the number.
            for (var i = 0; i < 50 && pattern.Matches(server.Output).Count < nth; i++)
            {
                await Task.Delay(100);
            }
            // Matches are in console order, so nth 2 returns the second code printed for that
            // number.
            return pattern.Matches(server.Output)[nth - 1].Groups[1].Value;
        }
    }
}
