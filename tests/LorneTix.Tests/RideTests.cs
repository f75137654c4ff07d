/*
 * End-to-end ride tests that start a separate backend server process for each test through
 * StandIn, sign in a passenger and seeded drivers through ApiServices, and move bookings along
 * with the IClientService and IDriverService calls. Each test gets its own temporary copy of the
 * server's seed data, optionally edited before the process starts, and the `using` declaration
 * disposes it so the process is killed and the copy deleted. Passenger pushes are read over HTTP
 * for the device token registered at sign-in, and each read returns only what arrived since the
 * previous read, so later assertions see fresh batches. Console lines sent through Command change
 * the server's behaviour mid-test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Rensaria.Services;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Exceptions;
using Rensaria.Services.Internals;
using Xunit;

namespace LorneTix.Tests
{
    /// <summary>
    /// Rides through the library against the backend stand-in: the passenger as IClientService,
    /// the seeded drivers as IDriverService, the pushes read from the backend's push route.
    /// </summary>
    public class RideTests
    {
        /// <summary>
        /// Request uses these two places for every ride, as pickup and drop-off respectively.
        /// </summary>
        private static readonly TorrizoLocationViewModel Syntagma = Place("Syntagma Square, Athens", 37.9755, 23.7348);
        private static readonly TorrizoLocationViewModel Piraeus = Place("Akti Miaouli 10, Piraeus", 37.9420, 23.6465);

        [Fact]
        public async Task A_ride_goes_from_request_to_cash_drop_off_with_a_push_for_each_step()
        {
            using var server = new StandIn();
            // The passenger registers the device token "passenger", so its pushes can be read back
            // later; the driver registers none.
            var passenger = await server.SignIn("+306900000001", "secret1", "passenger");
            // passenger keeps the concrete ApiServices type for the calls made on it directly
            // (GetAvailableServicesV2, GetStaticMapForRide), while client exercises the interface.
            IClientService client = passenger;
            IDriverService driver = await server.SignIn("+306910000001", "driver1");

            // The estimate is taken before booking so it can be compared with the drop-off
            // summary; Single throws if the car list holds no entry with Id 1 or more than one.
            var price = (await passenger.GetAvailableServicesV2(DateTime.Now, Syntagma, Piraeus, false)).CarViewModelForTransfers.Single(c => c.Id == 1).EstimatedPrice;
            var request = await client.AddTorrizoDriverBookingRequest(Request(PaymentMethodExtended.Cash));
            // While drivers are being searched, the client status points at the request, not at a
            // booking.
            var searching = await client.GetClientStatus();
            Assert.Equal(("TorrizoBookingRequest", request.Id), (searching.ResourceType, searching.ResourceId));

            var bookingId = await Accept(driver);
            var booked = await client.GetClientStatus();
            // Once a driver accepts, the status switches to the booking with status "Started", and
            // its JsonData carries the same booking id.
            Assert.Equal(("TorrizoBooking", bookingId, "Started"), (booked.ResourceType, booked.ResourceId, booked.Status));
            Assert.Equal(bookingId, JObject.Parse(booked.JsonData).Value<long>("DriverBookingId"));
            await driver.InformClientArriving(new ArrivingRideBindingModel { BookingId = bookingId });
            await driver.InformClientArrived(new ArrivedBindingModel { BookingId = bookingId });
            await driver.ClientPickup(new PickupBindingModel { BookingId = bookingId });
            // A tracking update during the ride must show up in GetTorrizoBookingStatus with the
            // same position and bearing string.
            await driver.UpdateTorrizoBookingTracking(new UpdateTorrizoBookingTrackingBindingModel
            {
                BookingId = bookingId, Position = new LatLng { Lat = 37.96, Lng = 23.70 }, BearingInfo = "225.5"
            });
            var live = await client.GetTorrizoBookingStatus(bookingId);
            Assert.Equal(("OnRide", 37.96, "225.5"), (live.Status, live.DriverPosition.Lat, live.BearingInfo));
            Assert.Equal("OnRide", (await client.GetClientStatus()).Status);

            var summary = await driver.ClientDropoff(new ClientDropoffBindingModel { BookingId = bookingId });
            // The summary price is a string with two decimals in invariant culture; for example,
            // an estimate of 12.5 must come back as "12.50".
            Assert.Equal(price.Value.ToString("F2", CultureInfo.InvariantCulture), summary.Price);
            var pushes = await server.Pushes("passenger");
            // Exactly one push per ride step, in this order; any extra or missing push fails the
            // sequence comparison.
            Assert.Equal(new[] { "AssignedTorrizoDriverBooking", "DriverArriving", "DriverArrived", "StartJourney", "CompletedTorrizoBooking" },
                pushes.Select(p => p.Type));
            // The assigned push names the id DriverBookingId, while the arriving push names it
            // BookingId, so each is read by its own key.
            Assert.Equal(bookingId, pushes[0].Data.Value<long>("DriverBookingId"));
            Assert.Equal(bookingId, pushes[1].Data.Value<long>("BookingId"));
            var completed = pushes[4].Data.ToObject<ClientRatingViewModel>();
            Assert.Equal((bookingId, "FinishedPaidWithCash", summary.Price), (completed.DriverBookingId, completed.Status, completed.Price));
            // After a completed ride the passenger has no active resource, which shows as an empty
            // ResourceType.
            Assert.Equal("", (await client.GetClientStatus()).ResourceType);

            await client.RateTorrizoBooking(bookingId, 5);
            var ride = Assert.Single(await client.GetTorrizoBookingHistory());
            // History links the ride to its request id, and the rating comes back as the string
            // "5".
            Assert.Equal((request.Id, TorrizoBookingStatus.FinishedPaidWithCash, "5"), (ride.TransferBookingRequestId, ride.Status, ride.RideRating));
            var map = await passenger.GetStaticMapForRide(request.Id, 300, 200, true);
            // Only the first four bytes of the PNG signature are checked, enough to show the map
            // endpoint returned PNG image data.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, map.Take(4));
        }

        [Fact]
        public async Task A_card_drop_off_is_left_unpaid_until_a_test_lets_the_charge_through()
        {
            using var server = new StandIn();
            IClientService client = await server.SignIn("+306900000001", "secret1", "passenger");
            IDriverService driver = await server.SignIn("+306910000001", "driver1");
            await client.AddTorrizoDriverBookingRequest(Request(PaymentMethodExtended.CreditCard));
            var bookingId = await Accept(driver);
            await driver.ClientPickup(new PickupBindingModel { BookingId = bookingId });
            await driver.ClientDropoff(new ClientDropoffBindingModel { BookingId = bookingId });

            // Only the last push matters here, since earlier steps of the card ride push as well.
            var failed = (await server.Pushes("passenger")).Last();
            Assert.Equal("PaymentFailedWaitingForClientPayment", failed.Type);
            var payment = failed.Data.ToObject<ClientRatingViewModel>();
            // The failed-payment push carries a 3-D Secure return URL on this server's own billing
            // route, and that page is fetched to check it serves content.
            Assert.StartsWith(server.Url + "/billing/3ds/", payment.ReturnUrl);
            Assert.Contains("https://lornetix.com", await server.Http.GetStringAsync(payment.ReturnUrl));
            await client.RetryPayment(new RetryPaymentBindingModel { BookingId = bookingId, Check3DSecure = true, PaymentIdentId = payment.PaymentIdentId });
            // Single works because Pushes drains the queue: the earlier read removed the first
            // failure, so only the retry's result is left.
            var again = (await server.Pushes("passenger")).Single();
            // A retry that asks for the 3-D Secure check while charges still fail yields another
            // failure push, this time without a ReturnUrl.
            Assert.Equal(("PaymentFailedWaitingForClientPayment", null), (again.Type, again.Data.ToObject<ClientRatingViewModel>().ReturnUrl));
            Assert.Equal(TorrizoBookingStatus.PaymentFailedWaitingForClientPayment, (await client.GetTorrizoBookingStatus(bookingId)).TorrizoBookingStatus);
            // An unpaid booking does not appear in history yet.
            Assert.Empty(await client.GetTorrizoBookingHistory());

            // The console command makes card charges for this booking succeed; Command fails the
            // test if the confirmation line never appears.
            server.Command($"pay {bookingId}", $"card charges of booking {bookingId} now go through");
            await client.RetryPayment(new RetryPaymentBindingModel { BookingId = bookingId, PaymentMethod = PaymentMethodExtended.CreditCard, StripeCardId = "card_1" });
            // With charges allowed, the card retry completes the booking, and history then holds
            // it as FinishedPaid.
            Assert.Equal("CompletedTorrizoBooking", (await server.Pushes("passenger")).Single().Type);
            Assert.Equal(TorrizoBookingStatus.FinishedPaid, Assert.Single(await client.GetTorrizoBookingHistory()).Status);
        }

        [Fact]
        public async Task A_declined_request_goes_to_the_next_nearest_driver_and_ends_when_the_search_time_is_up()
        {
            // A 3-second search time lets the search run out within the test. A second Econ driver
            // is seeded at a place the test expects to be offered the request only after the first
            // driver declines.
            using var server = new StandIn(3, data => AddEconDriver(data, "6910000007", 37.9900, 23.7500));
            IClientService client = await server.SignIn("+306900000001", "secret1", "passenger");
            IDriverService nearest = await server.SignIn("+306910000001", "driver1");
            IDriverService next = await server.SignIn("+306910000007", "driver7");
            var request = await client.AddTorrizoDriverBookingRequest(Request(PaymentMethodExtended.Cash));

            // The offer goes to one driver at a time: the first driver sees it, while the added
            // driver sees nothing yet.
            var offer = Assert.Single(await nearest.GetPendingTorrizoDriverBooking());
            Assert.Empty(await next.GetPendingTorrizoDriverBooking());
            await nearest.DeclineBookingRequest(offer.BookingId);
            Assert.Empty(await nearest.GetPendingTorrizoDriverBooking());
            var second = Assert.Single(await next.GetPendingTorrizoDriverBooking());
            await next.DeclineBookingRequest(second.BookingId);
            Assert.Empty(await next.GetPendingTorrizoDriverBooking());

            // The search ends on the server's own timer, so pushes are polled for up to 10
            // seconds, well past the 3-second search time.
            var pushes = await server.WaitForPushes("passenger", 10);
            Assert.Equal("CanceledTorrizoBookingRequestNoAvailableDrivers", Assert.Single(pushes).Type);
            Assert.Equal("", (await client.GetClientStatus()).ResourceType);
            // The ended request stays readable by its id after the client status has cleared.
            Assert.Equal(request.Id, (await client.GetTorrizoBookingRequestStatus(request.Id)).BookingRequestId);
            // Accepting an offer after the search has ended is refused with INVALID_STATUS.
            var business = await Assert.ThrowsAsync<BusinessException>(() => next.AcceptBookingRequest(new AcceptBooking { AssignedBookingRequestId = second.BookingId }));
            Assert.Equal("INVALID_STATUS", business.StatusCode);
        }

        [Fact]
        public async Task A_driver_s_cancellation_sends_the_ride_on_to_a_better_car_promoted_to_its_category()
        {
            using var server = new StandIn();
            IClientService client = await server.SignIn("+306900000001", "secret1", "passenger");
            IDriverService econ = await server.SignIn("+306910000001", "driver1");
            IDriverService luxury = await server.SignIn("+306910000002", "driver2");
            // The request is booked 180 minutes ahead, and the luxury driver must not see it while
            // the Econ driver holds it.
            await client.AddTorrizoDriverBookingRequest(Request(PaymentMethodExtended.Cash, 180));
            Assert.Empty(await luxury.GetPendingTorrizoDriverBooking());

            // Accept returns the Econ booking id, which is then cancelled by that same driver,
            // passing the ride on.
            await econ.CancelTorrizoBooking(new CancellationBindingModel { BookingId = await Accept(econ) });
            var second = await Accept(luxury);
            var status = await client.GetTorrizoBookingStatus(second);
            // The reassigned booking keeps the requested category 1 while recording dispatch in
            // category 2, with the promotion not yet accepted by the passenger.
            Assert.Equal((1L, 2L, false), (status.RequestedTorrizoCategoryId, status.DispatchedTorrizoCategoryId, status.UserHasAcceptedTorrizoCategoryPromotedCar));
            await client.AcceptTorrizoCategoryPromotion(second);
            Assert.True((await client.GetTorrizoBookingStatus(second)).UserHasAcceptedTorrizoCategoryPromotedCar);

            var pushes = await server.Pushes("passenger");
            Assert.Equal(new[] { "AssignedTorrizoDriverBooking", "CanceledTorrizoBooking", "ChangedDriver" }, pushes.Select(p => p.Type));
            // The cancellation push is flagged as rescheduled, and the following ChangedDriver
            // push names the new booking.
            Assert.True((bool)pushes[1].Data["Rescheduled"]);
            Assert.Equal(second, (long)pushes[2].Data["DriverBookingId"]);
        }

        [Fact]
        public async Task Cancellations_follow_the_status_and_the_configured_periods()
        {
            // The book-later cancellation period is set to 180 minutes in the copied configuration
            // before the server starts, which sets the 60, 150 and 300-minute cases below apart.
            using var server = new StandIn(prepareData: data => Edit(data, "configuration.json", c => c["ClientBookingCancelationPeriodInMinutesForBookLater"] = 180));
            IClientService client = await server.SignIn("+306900000001", "secret1", "passenger");
            IDriverService driver = await server.SignIn("+306910000001", "driver1");

            var searching = await client.AddTorrizoDriverBookingRequest(Request(PaymentMethodExtended.Cash));
            await client.CancelTorrizoBookingRequest(searching.Id);
            Assert.Equal("", (await client.GetClientStatus()).ResourceType);
            Assert.Empty(await driver.GetPendingTorrizoDriverBooking());
            // Cancelling the same request twice is refused with INVALID_STATUS.
            Assert.Equal("INVALID_STATUS", (await Assert.ThrowsAsync<BusinessException>(() => client.CancelTorrizoBookingRequest(searching.Id))).StatusCode);

            var accepted = await client.AddTorrizoDriverBookingRequest(Request(PaymentMethodExtended.Cash));
            var bookingId = await Accept(driver);
            // Once a driver has accepted, the request can no longer be cancelled as a request,
            // only through its booking, which here costs no fee.
            Assert.Equal("INVALID_STATUS", (await Assert.ThrowsAsync<BusinessException>(() => client.CancelTorrizoBookingRequest(accepted.Id))).StatusCode);
            Assert.Equal(0m, await client.GetCancelTorrizoBookingFee(bookingId));
            await client.CancelTorrizoBooking(bookingId);
            Assert.Equal(TorrizoBookingStatus.CancelledByClient, (await client.GetTorrizoBookingStatus(bookingId)).TorrizoBookingStatus);
            Assert.Equal("", (await client.GetClientStatus()).ResourceType);

            // A book-later pickup only 60 minutes ahead is rejected by the client library with
            // ClientException; 300 and 150 minutes ahead are accepted.
            await Assert.ThrowsAsync<ClientException>(() => client.AddTorrizoDriverBookingRequest(Request(PaymentMethodExtended.Cash, 60)));
            var later = await client.AddTorrizoDriverBookingRequest(Request(PaymentMethodExtended.Cash, 300));
            var laterBooking = await Accept(driver);
            var soon = await client.AddTorrizoDriverBookingRequest(Request(PaymentMethodExtended.Cash, 150));
            // Upcoming rides are expected soonest pickup first: the 150-minute one before the
            // 300-minute one.
            Assert.Equal(new[] { soon.Id, later.Id }, (await client.GetUpcomingBookingRequests()).Select(u => u.BookingRequestId));
            Assert.Equal(0m, (await client.GetCancellationFees(soon.Id)).Fee);
            // The 150-minute ride shows no fee yet cannot be cancelled (CAN_NOT_CANCEL); the
            // accepted 300-minute ride shows a fee of 5 and can be cancelled.
            Assert.Equal("CAN_NOT_CANCEL", (await Assert.ThrowsAsync<BusinessException>(() => client.CancelTransferBookingRequest(soon.Id))).StatusCode);
            Assert.Equal(5m, (await client.GetCancellationFees(laterBooking)).Fee);
            await client.CancelTransferBookingRequest(laterBooking);
            Assert.Equal(soon.Id, Assert.Single(await client.GetUpcomingBookingRequests()).BookingRequestId);
        }

        private static TorrizoLocationViewModel Place(string address, double lat, double lng) =>
            new TorrizoLocationViewModel { Name = address, Address = address, Geography = new LatLng { Lat = lat, Lng = lng } };

        /// <summary>A request from Syntagma to Piraeus in Econ, for now or for the given minutes ahead.</summary>
        internal static TorrizoDriverBookingRequestForClientBindingModel Request(PaymentMethodExtended payment, int? minutesAhead = null) =>
            new TorrizoDriverBookingRequestForClientBindingModel
            {
                PickupLocation = Syntagma, DropoffLocation = Piraeus, BookingMode = TorrizoBookingMode.Auto, TorrizoCategoryId = 1,
                PaymentMethod = payment, StripeCardId = payment == PaymentMethodExtended.CreditCard ? "card_1" : null,
                BookLater = minutesAhead != null, PickUpDateTime = TorrizoDateTimeViewModel.FromDateTime(DateTime.Now.AddMinutes(minutesAhead ?? 0))
            };

        /// <summary>The driver accepts the one request offered, and gets its booking id.</summary>
        internal static async Task<long> Accept(IDriverService driver)
        {
            // Assert.Single fails if the driver is offered no request or more than one, so callers
            // must leave just one pending offer.
            var offer = Assert.Single(await driver.GetPendingTorrizoDriverBooking());
            // AcceptBookingRequest returns the new booking id as text; long.Parse throws
            // FormatException if it is not a number.
            return long.Parse(await driver.AcceptBookingRequest(new AcceptBooking { AssignedBookingRequestId = offer.BookingId }));
        }

        /// <summary>
        /// Rewrites one JSON file in the data folder in place; used from prepareData, which runs
        /// before the server starts, so the server sees the edited file.
        /// </summary>
        internal static void Edit(string data, string file, Action<JToken> change)
        {
            var json = JToken.Parse(File.ReadAllText(Path.Combine(data, file)));
            change(json);
            File.WriteAllText(Path.Combine(data, file), json.ToString());
        }

        /// <summary>Seeds another Econ driver like driver1 (password driver7) at the given place.</summary>
        private static void AddEconDriver(string data, string phoneNumber, double lat, double lng) =>
            Edit(data, "users.json", users =>
            {
                // Stored numbers lack the +30 prefix used at sign-in. First throws if driver1's
                // entry is missing. The clone is a deep copy, so driver1's own entry stays
                // unchanged.
                var driver = users.First(u => (string)u["PhoneNumber"] == "6910000001").DeepClone();
                // A fresh Id and DriverId keep the copy from clashing with driver1's.
                driver["Id"] = Guid.NewGuid().ToString();
                driver["PhoneNumber"] = phoneNumber;
                driver["Password"] = "driver7";
                driver["Driver"]["DriverId"] = 107;
                driver["Driver"]["Lat"] = lat;
                driver["Driver"]["Lng"] = lng;
                ((JArray)users).Add(driver);
            });

        /// <summary>The backend stand-in on a free loopback port, with a copy of its seed data.</summary>
        internal sealed class StandIn : IDisposable
        {
            /// <summary>
            /// A unique temp folder per instance, so tests running in parallel never share or
            /// overwrite each other's data.
            /// </summary>
            private readonly string _folder = Path.Combine(Path.GetTempPath(), "lornetix-rides-" + Guid.NewGuid().ToString("N"));
            /// <summary>
            /// Server console lines arrive on another thread through OutputDataReceived, so every
            /// access to this builder is locked.
            /// </summary>
            private readonly StringBuilder _output = new StringBuilder();
            private readonly Process _process;

            public string Url { get; }
            public HttpClient Http { get; } = new HttpClient();

            public StandIn(int searchSeconds = 180, Action<string> prepareData = null)
            {
                // Walks up from the test binaries to the folder holding the solution file; if no
                // ancestor has it, root becomes null and the loop throws.
                var root = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(root.FullName, "LorneTix.sln")))
                {
                    root = root.Parent;
                }
                var data = Path.Combine(root.FullName, "stubs", "Server", "data");
                foreach (var file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
                {
                    // Files are copied under the same relative paths, so the server finds its data
                    // laid out as in the seed folder.
                    var target = Path.Combine(_folder, Path.GetRelativePath(data, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
                prepareData?.Invoke(_folder);

                // Binding to port 0 makes the OS pick a free loopback port; the listener is
                // stopped at once so the server can bind that port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
                probe.Stop();
                // The server binary is taken from the same build configuration as the tests: for a
                // base directory of .../bin/Release/<framework>, the parent name "Release" is
                // reused.
                var dll = Path.Combine(root.FullName, "stubs", "Server", "bin", new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net10.0", "LorneTix.Server.dll");
                // Standard input is redirected so Command can type console lines, and standard
                // output so those lines and SMS codes can be captured.
                _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {Url} --data \"{_folder}\" --search-seconds {searchSeconds}")
                {
                    RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
                });
                _process.OutputDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
                _process.BeginOutputReadLine();
                // Readiness check: GetAsync only throws, wrapped in AggregateException by Wait,
                // while nothing listens, so any HTTP answer ends the loop. After 100 tries of 100
                // ms (about 10 s) the constructor returns even if the server never answered.
                for (var i = 0; i < 100; i++)
                {
                    try
                    {
                        Http.GetAsync(Url + "/").Wait();
                        break;
                    }
                    catch (AggregateException)
                    {
                        Thread.Sleep(100);
                    }
                }
            }

            /// <summary>Signs in through the library; with a device token, the user's pushes go to it.</summary>
            public async Task<ApiServices> SignIn(string phone, string password, string deviceToken = null)
            {
                // A fresh ApiServices with in-memory settings per sign-in keeps each user's
                // session separate; ServerUrl ends with a slash.
                var api = new ApiServices(new MemorySettings()) { ServerUrl = Url + "/" };
                await api.Login(phone, password);
                if (deviceToken != null)
                {
                    // Registered as an Android passenger app; the token string is what Pushes
                    // later uses in the push route.
                    await api.RegisterDeviceToken(new RegisterDeviceTokenBindingModel { Token = deviceToken, DeviceTypeId = "Android", AppType = AppType.Passenger });
                }
                return api;
            }

            /// <summary>The pushes queued for the device token since the last look, with Data parsed.</summary>
            public async Task<List<(string Type, JObject Data)>> Pushes(string token) =>
                JArray.Parse(await Http.GetStringAsync(Url + "/push/" + token))
                    .Select(p => ((string)p["Type"], string.IsNullOrEmpty((string)p["Data"]) ? new JObject() : JObject.Parse((string)p["Data"])))
                    .ToList();

            /// <summary>
            /// Polls every 100 ms until at least one push arrives, up to seconds × 10 extra reads
            /// (10 seconds gives 100); it returns the empty list if none came.
            /// </summary>
            public async Task<List<(string Type, JObject Data)>> WaitForPushes(string token, int seconds)
            {
                var pushes = await Pushes(token);
                for (var i = 0; i < seconds * 10 && pushes.Count == 0; i++)
                {
                    await Task.Delay(100);
                    pushes = await Pushes(token);
                }
                return pushes;
            }

            /// <summary>Types the line on the server's console and waits for its answer.</summary>
            public void Command(string line, string answer)
            {
                _process.StandardInput.WriteLine(line);
                // Flushing makes the server receive the line at once rather than when the buffer
                // fills.
                _process.StandardInput.Flush();
                // Waits up to 100 × 100 ms for the answer; the final Assert.Contains then fails
                // the test, showing the whole output, if it never appeared.
                for (var i = 0; i < 100 && !Output.Contains(answer); i++)
                {
                    Thread.Sleep(100);
                }
                Assert.Contains(answer, Output);
            }

            internal string Output { get { lock (_output) return _output.ToString(); } }

            public void Dispose()
            {
                if (!_process.HasExited)
                {
                    // Kills the whole process tree and waits up to 5 seconds for it to exit, so
                    // its files are released before the data folder is deleted.
                    _process.Kill(true);
                    _process.WaitForExit(5000);
                }
                Http.Dispose();
                Directory.Delete(_folder, true);
            }
        }
    }
}
