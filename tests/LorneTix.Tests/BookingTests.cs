using System.Linq;
using System.Threading.Tasks;
using Rensaria.Services;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Internals;
using Xunit;

namespace LorneTix.Tests
{
    /// <summary>
    /// Booking and riding on the device against the backend stand-in, typed as a passenger would,
    /// with the seeded driver played through the library as IDriverService.
    /// </summary>
    public class BookingTests
    {
        /// <summary>
        /// A fresh library client on the device's backend, signed in with the given credentials.
        /// Unlike the app's preferences, its ServerUrl has no environment slot.
        /// </summary>
        private static async Task<ApiServices> Library(DeviceSession device, string phone, string password)
        {
            var api = new ApiServices(new MemorySettings()) { ServerUrl = device.ServerUrl + "/" };
            await api.Login(phone, password);
            return api;
        }

        private static void SignIn(DeviceSession device)
        {
            // The app's sign-in form takes the number without its country code, while the library
            // logins below use the full "+30" form.
            SignUpTests.SignIn(device, "6900000001", "secret1");
            // The home screen is ready once it shows "Where to?".
            device.WaitFor("label: Where to?");
        }

        /// <summary>Chooses the Port of Piraeus as drop-off by search, from wherever the locations are chosen.</summary>
        internal static string ToPiraeus(DeviceSession device)
        {
            // The search box must list the port before it can be tapped, hence the wait on its
            // row.
            device.Send("type Dropoff: Type address or place Piraeus");
            device.WaitFor("row: [general_location_li.png] | Port of Piraeus");
            // Returns the screen after the tap, so callers can check where the choice led.
            return device.Send("tap Port of Piraeus");
        }

        /// <summary>Signs in and books a cash ride for now, from Syntagma Square to Piraeus, until the driver search.</summary>
        private static void BookNow(DeviceSession device)
        {
            SignIn(device);
            device.Send("tap Where to?");
            var screen = ToPiraeus(device);
            Assert.Contains("label: Choose Vehicle", screen);
            // The screen describes the map as text: the drop-off pin with its coordinates and
            // label, and the route's point count.
            Assert.Contains("pin DROPOFF 37.942,23.6465 (26 | Port of Piraeus >) | route of 13 points", screen);
            Assert.Contains("label: ~ €15", screen);
            // Swiping moves between vehicle categories. Swiping back must return to Economy before
            // the ride is confirmed.
            Assert.Contains("label: Luxury", device.Send("swipe left"));
            Assert.Contains("label: Economy", device.Send("swipe right"));
            Assert.Contains("label: Confirm Pickup", device.Send("tap CONFIRM RIDE"));
            // Tapping the map at Syntagma's coordinates fills the pickup entry with the address
            // found for that point.
            Assert.Contains("entry: \"Plateia Syntagmatos, Athina\"", device.Send("map 37.9755,23.7348"));
            Assert.Contains("label: Scanning for nearby drivers", device.Send("tap CONFIRM"));
        }

        private static async Task<long> Accept(IDriverService driver)
        {
            // Assert.Single also checks that exactly one offer is pending for the driver.
            var offer = Assert.Single(await driver.GetPendingTorrizoDriverBooking());
            // AcceptBookingRequest answers with the new booking's id as a string.
            return long.Parse(await driver.AcceptBookingRequest(new AcceptBooking { AssignedBookingRequestId = offer.BookingId }));
        }

        [Fact]
        public void A_ride_booked_now_searches_for_a_driver_until_the_passenger_cancels()
        {
            using var device = new DeviceSession();
            BookNow(device);

            // Cancelling during the search first asks for confirmation.
            Assert.Contains("label: Are you sure you want to cancel your ride?", device.Send("tap Cancel"));
            // The second tap on Cancel ends the search and returns to the vehicle choice.
            Assert.Contains("label: Choose Vehicle", device.Send("tap Cancel"));
        }

        [Fact]
        public void A_ride_booked_later_is_listed_as_upcoming()
        {
            using var device = new DeviceSession();
            SignIn(device);
            // The book-later icon starts from the pickup field, so the pickup is searched for here
            // before the drop-off.
            device.Send("tap booklater.png");
            device.Send("type Pickup: My current location Syntagma");
            device.WaitFor("row: [general_location_li.png] | Syntagma Square");
            device.Send("tap Syntagma Square");
            Assert.Contains("button: SCHEDULE RIDE", ToPiraeus(device));
            Assert.Contains("label: Scroll to choose Time", device.Send("tap SCHEDULE RIDE"));
            device.Send("tap CONFIRM");
            // The first CONFIRM accepts the chosen time. The second confirms the scheduled ride.
            Assert.Contains("label: YOUR RIDE IS SCHEDULED!", device.Send("tap CONFIRM"));

            device.Send("tap OK");
            device.Send("tap burger_onmap.png");
            device.Send("tap My rides");
            Assert.Contains("From: Plateia Syntagmatos, Athina 105 63, Greece | To: Akti Miaouli 10, Pireas 185 38, Greece", device.Send("tap UPCOMING"));
        }

        [Fact]
        public async Task A_cash_ride_goes_from_the_driver_found_to_the_rating_and_keeps_a_drop_off_changed_on_the_way()
        {
            using var device = new DeviceSession();
            BookNow(device);
            var driver = await Library(device, "+306910000001", "driver1");
            // The same signed-in client is used through its driver interface for the ride's
            // stages.
            IDriverService ride = driver;
            var bookingId = await Accept(ride);

            // The driver's plate appears once the app learns of the acceptance.
            Assert.Contains("label: IKA-1001", device.WaitFor("YOUR DRIVER IS ON THE WAY!"));
            device.Send("tap OK");
            // Types a note to the driver into the message editor.
            device.Send("type EditorCtrl By the fountain");
            device.Send("tap Submit");
            Assert.Contains("row: By the fountain", device.Send("tap Message"));
            // The driver's reply reaches the open conversation without any action on the device.
            await ((IMessagingService)driver).SendTextMessageAsDriver(bookingId, "I am here");
            Assert.Contains("row: I am here", device.WaitFor("I am here"));
            device.Send("tap close_blue_button.png");

            await ride.InformClientArrived(new ArrivedBindingModel { BookingId = bookingId });
            device.WaitFor("YOUR DRIVER HAS ARRIVED!");
            device.Send("tap OK");
            await ride.ClientPickup(new PickupBindingModel { BookingId = bookingId });
            // A tracking update places the driver's pin on the passenger's map at the sent
            // position, shown as 37.96,23.7.
            await ride.UpdateTorrizoBookingTracking(new UpdateTorrizoBookingTrackingBindingModel
            {
                BookingId = bookingId, Position = new LatLng { Lat = 37.96, Lng = 23.70 }, BearingInfo = "225"
            });
            Assert.Contains("label: Port of Piraeus", device.WaitFor("pin THE_DRIVER 37.96,23.7"));
            Assert.Contains("label: On Trip", device.Screen);
            device.Send("tap Change after Port of Piraeus");
            Assert.Contains("label: Larissis Station", device.Send("tap Larissis Station"));
            // Restarting the app checks that the changed drop-off is kept: the trip screen then
            // shows the new destination's address.
            device.Restart();
            Assert.Contains("label: Deligianni 31, Athina 104 38", device.WaitFor("label: On Trip"));

            await ride.ClientDropoff(new ClientDropoffBindingModel { BookingId = bookingId });
            device.WaitFor("page: RatingPage");
            // Each tap lights one more inactive star, so four taps give a rating of 4, which the
            // history checks below.
            for (var star = 0; star < 4; star++)
            {
                device.Send("tap trip_rating_inactive.png");
            }
            Assert.Contains("label: Where to?", device.Send("tap SUBMIT RATING"));
            // The passenger's own library session reads the history, to confirm that the rating
            // reached the backend.
            IClientService passenger = await Library(device, "+306900000001", "secret1");
            Assert.Equal("4", Assert.Single(await passenger.GetTorrizoBookingHistory()).RideRating);
        }

        [Fact]
        public async Task The_operator_s_promotion_and_the_dispatcher_s_cancellation_reach_the_home_screen()
        {
            using var device = new DeviceSession();
            BookNow(device);
            // The console answers with the given text once the promotion is sent to the passenger.
            device.ServerCommand("promo +306900000001 Summer offer | 20% off to the airport", "promo: +306900000001");
            Assert.Contains("label: 20% off to the airport", device.WaitFor("Summer offer"));
            device.Send("tap Ok");

            var bookingId = await Accept(await Library(device, "+306910000001", "driver1"));
            device.WaitFor("label: Your Driver");
            // The dispatcher cancels the accepted booking from the console. The app then shows the
            // cancellation and falls back to the home screen.
            device.ServerCommand($"cancel {bookingId}", $"cancelled booking {bookingId}");
            Assert.Contains("label: was cancelled", device.WaitFor("YOUR RIDE"));
            Assert.Contains("label: Where to?", device.Screen);
        }

        [Fact]
        public void A_ride_no_driver_takes_within_the_search_time_ends_in_driver_not_found()
        {
            // A three-second driver search makes the not-found outcome arrive within WaitFor's
            // default 30 seconds.
            using var device = new DeviceSession(searchSeconds: 3);
            BookNow(device);

            Assert.Contains("label: Choose Vehicle", device.WaitFor("DRIVER NOT FOUND"));
        }

        [Fact]
        public async Task A_card_ride_left_unpaid_asks_for_3D_Secure_then_shows_the_payment_failed_page_which_retries_in_cash()
        {
            using var device = new DeviceSession();
            SignIn(device);
            IClientService passenger = await Library(device, "+306900000001", "secret1");
            // The card ride is requested through the library, not the app. The restart below makes
            // the app pick up the ride already in progress.
            await passenger.AddTorrizoDriverBookingRequest(new TorrizoDriverBookingRequestForClientBindingModel
            {
                PickupLocation = new TorrizoLocationViewModel { Name = "Syntagma Square", Address = "Syntagma Square", Geography = new LatLng { Lat = 37.9755, Lng = 23.7348 } },
                DropoffLocation = new TorrizoLocationViewModel { Name = "Port of Piraeus", Address = "Akti Miaouli 10", Geography = new LatLng { Lat = 37.942, Lng = 23.6465 } },
                BookingMode = TorrizoBookingMode.Auto, TorrizoCategoryId = 1, PaymentMethod = PaymentMethodExtended.CreditCard, StripeCardId = "card_1",
                PickUpDateTime = TorrizoDateTimeViewModel.FromDateTime(System.DateTime.Now)
            });
            device.Restart();
            Assert.Contains("label: Scanning for nearby drivers", device.WaitFor("Scanning for nearby drivers"));

            // Accept, pickup and drop-off leave the card ride unpaid, which triggers the 3D Secure
            // step on the device.
            IDriverService driver = await Library(device, "+306910000001", "driver1");
            var bookingId = await Accept(driver);
            await driver.ClientPickup(new PickupBindingModel { BookingId = bookingId });
            await driver.ClientDropoff(new ClientDropoffBindingModel { BookingId = bookingId });

            Assert.Contains("web: " + device.ServerUrl + "/billing/3ds/", device.WaitFor("page: Secure3dPage"));
            // "open" prints the web page, which must offer a Confirm link.
            Assert.Contains("link Confirm", device.Send("open"));
            var screen = device.Send("open Confirm");
            Assert.Contains("page: PaymentFailedPage", screen);
            // After the failed confirmation, retrying is disabled until another payment method is
            // chosen.
            Assert.Contains("button: Retry Payment (disabled)", screen);
            Assert.Contains("label: Payment failed!", device.WaitFor("Payment failed!"));
            device.Send("tap OK");

            // A block on this page is shown there, and the page keeps the ride it retries.
            device.ServerCommand("block +306900000001", "block: +306900000001");
            // The block dialog appears over the payment-failed page and leaves that page in place.
            Assert.Contains("page: PaymentFailedPage", device.WaitFor("YOUR ACCOUNT WAS BLOCKED"));
            device.Send("tap Ok");
            // Choosing cash enables Retry Payment.
            device.Send("tap Payment Methods");
            device.Send("tap Cash");
            // The rating page may appear right after the tap or only after waiting, so both
            // screens are searched.
            Assert.Contains("page: RatingPage", device.Send("tap Retry Payment") + device.WaitFor("page: RatingPage"));
        }
    }
}
