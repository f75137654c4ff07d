/*
 * Drives the passenger's ride history and upcoming rides on a device session. Two API clients, one
 * signed in as that passenger and one as a driver, create the rides it will show. Eleven cash
 * rides are booked, accepted, picked up and dropped off. Two more are booked for later, with
 * second arguments of 180 and 30 to RideTests.Request. The device then checks the paging of
 * completed rides and the receipt. It also checks that notes saved from the upcoming list reach
 * the server, and that only the ride with the larger argument can be cancelled.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Rensaria.Services;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Internals;
using Xunit;

namespace LorneTix.Tests
{
    /// <summary>My rides and the receipt, on the device, with rides the driver side made.</summary>
    public class MyRidesTests
    {
        [Fact]
        public async Task Completed_rides_come_ten_at_a_time_with_their_receipt_and_upcoming_ones_take_notes_and_are_cancelled_in_time()
        {
            // Rides may be booked from now on, so one can be too close to its pickup to cancel.
            using var device = new DeviceSession(data => File.WriteAllText(Path.Combine(data, "fares.json"),
                Regex.Replace(File.ReadAllText(Path.Combine(data, "fares.json")), @"""BookLaterMinimumBookingHours"": *\d+", @"""BookLaterMinimumBookingHours"": 0")));
            var passenger = new ApiServices(new MemorySettings()) { ServerUrl = device.ServerUrl + "/" };
            await passenger.Login("+306900000001", "secret1");
            var driver = new ApiServices(new MemorySettings()) { ServerUrl = device.ServerUrl + "/" };
            await driver.Login("+306910000001", "driver1");
            // Eleven rides are completed so the history needs a second page: the list shows ten
            // rows at first, and scrolling brings the eleventh.
            for (var i = 0; i < 11; i++)
            {
                await ((IClientService)passenger).AddTorrizoDriverBookingRequest(RideTests.Request(PaymentMethodExtended.Cash));
                var bookingId = await RideTests.Accept(driver);
                await driver.ClientPickup(new PickupBindingModel { BookingId = bookingId });
                await driver.ClientDropoff(new ClientDropoffBindingModel { BookingId = bookingId });
            }
            var later = RideTests.Request(PaymentMethodExtended.Cash, 180);
            var soon = RideTests.Request(PaymentMethodExtended.Cash, 30);
            // Only this ride gets a new pickup, so the device can tell the two upcoming rides
            // apart by their From rows.
            soon.PickupLocation = new TorrizoLocationViewModel { Name = "Omonia", Address = "Omonia Square, Athens", Geography = new LatLng { Lat = 37.9841, Lng = 23.7280 } };
            await ((IClientService)passenger).AddTorrizoDriverBookingRequest(later);
            await ((IClientService)passenger).AddTorrizoDriverBookingRequest(soon);

            SignUpTests.SignIn(device, "6900000001", "secret1");
            device.WaitFor("pin DRIVER");
            device.Send("tap burger_onmap.png");
            Assert.Equal(10, Regex.Matches(device.Send("tap My rides"), "row: Nikos").Count);
            Assert.Equal(11, Regex.Matches(device.Send("scroll"), "row: Nikos").Count);
            var receipt = device.Send("tap Nikos");
            Assert.Contains("page: ReceiptPage", receipt);
            Assert.Contains("label: 15.36 €", receipt);
            device.Send("tap OK");

            Assert.Contains("row: €15.36 |", device.Send("tap UPCOMING"));
            device.Send("tap NOTES in From: Syntagma Square, Athens");
            device.Send("type EditorCtrl Flight A3 601");
            device.Send("tap Submit");
            // Notes typed on the device are read back from the server through the passenger's API
            // client, found by the other ride's pickup address.
            Assert.Equal("Flight A3 601", Assert.Single(await passenger.GetUpcomingBookingRequests(0, 10), r => r.PickupLocation.Address == "Syntagma Square, Athens").Notes);
            device.Send("tap CANCEL in From: Omonia Square, Athens");
            // The ride booked with 30 is refused even though the minimum booking hours are set to
            // 0.
            Assert.Contains("label: but this ride can not be cancelled.", device.Send("tap Yes"));
            device.Send("tap OK");
            Assert.Contains("popup: ConfirmationPopup", device.Send("tap CANCEL in From: Syntagma Square, Athens"));
            var upcoming = device.Send("tap Yes");
            // After the cancel, the upcoming list keeps the ride that could not be cancelled and
            // drops the one that was.
            Assert.Contains("From: Omonia Square, Athens", upcoming);
            Assert.DoesNotContain("From: Syntagma Square, Athens", upcoming);
        }
    }
}
