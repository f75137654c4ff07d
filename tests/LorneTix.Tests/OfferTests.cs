/*
 * Runs the food offer flow on a device session that is signed in as one passenger, and asserts on
 * the screen text each command returns. SignedIn starts the session, optionally with device
 * options or a hook that edits the server's data folder first. SkipWalkthrough, OpenOffers and
 * OpenBasket each go one step further than the helper before, so a test starts at the screen it
 * needs. Most tests only drive the screen. The order test also places orders through an API client
 * on the same server and pays one over a billing endpoint, then checks how the device lists them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Rensaria.Services;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Exceptions;
using Xunit;

namespace LorneTix.Tests
{
    /// <summary>
    /// Food offers: the walkthrough, the delivery location, the offers and orders, choosing items,
    /// the basket and the order summary, on the device against the backend stand-in's
    /// data/offers.json (two offers deliver around Larissis Station, none at the airport).
    /// </summary>
    public class OfferTests
    {
        /// <summary>
        /// Serves as both the location and the address text of orders placed through the API. The
        /// summary test expects this same address after the Larissis Station quick link is picked
        /// on the device.
        /// </summary>
        private static readonly TorrizoLocationViewModel Larissis = new TorrizoLocationViewModel
        {
            Address = "Deligianni 31, Athina 104 38", Geography = new LatLng { Lat = 37.9921, Lng = 23.7208 }
        };

        [Fact]
        public void The_walkthrough_is_shown_the_first_time_only()
        {
            using var device = SignedIn();

            // Before the walkthrough has been finished, the home screen shows the banner, and
            // leaving the first page by its back button keeps it.
            Assert.Contains("label: Obnoza Food is now live", device.Screen);
            Assert.Contains("page: OfferInitialPage", device.Send("tap menu_food.png"));
            var screen = device.Send("tap backBlue.png");
            Assert.Contains("label: Where to?", screen);
            Assert.Contains("label: Obnoza Food is now live", screen);

            device.Send("tap menu_food.png");
            // The walkthrough has four pages with SKIP before GOT IT, and each pass checks that
            // the next page still offers SKIP.
            for (var i = 0; i < 4; i++)
            {
                Assert.Contains("button: SKIP", device.Screen);
                device.Send("tap SKIP");
            }
            screen = device.Send("tap GOT IT");
            Assert.Contains("button: Set Delivery Location", screen);

            // Once the walkthrough is finished, the banner is gone and the food menu goes straight
            // to the location screen.
            screen = device.Send("tap back.png");
            Assert.DoesNotContain("Obnoza Food is now live", screen);
            screen = device.Send("tap menu_food.png");
            Assert.Contains("button: Use Current Location", screen);
            Assert.DoesNotContain("OfferInitialPage", screen);
        }

        [Fact]
        public void The_search_input_opens_and_closes_and_a_place_in_it_opens_the_offers_delivered_there()
        {
            using var device = SignedIn();
            SkipWalkthrough(device);

            // The search input opens empty and shows its placeholder, and back closes it again.
            Assert.Contains("entry: \"\" (Type an address or place)", device.Send("tap Set Delivery Location"));
            var screen = device.Send("tap back.png");
            Assert.Contains("button: Set Delivery Location", screen);
            Assert.DoesNotContain("Type an address or place", screen);

            device.Send("tap Set Delivery Location");
            device.Send("tap Larissis Station");
            // Offers load after the place is picked, so the test waits for a title. Only offers
            // delivered there appear, and the rest of the file's offers stay out.
            screen = device.WaitFor("Souvlaki for two");
            Assert.Contains("page: OffersPage", screen);
            Assert.Contains("row: Six small plates from the taverna's kitchen | Meze at Plaka", screen);
            Assert.DoesNotContain("Bougatsa", screen);
            Assert.DoesNotContain("Summer seafood", screen);
        }

        [Fact]
        public void The_offers_page_shows_placeholders_for_empty_lists_and_the_past_orders()
        {
            // A past order whose offer is gone is left out, and the others still show.
            using var device = SignedIn(prepareServerData: data => File.WriteAllText(Path.Combine(data, "offers.json"),
                File.ReadAllText(Path.Combine(data, "offers.json")).Replace("\"Orders\": [", "\"Orders\": [ { \"UserId\": \"c0000001-0000-0000-0000-000000000001\", " +
                    "\"Order\": { \"Id\": 9, \"Code\": \"AF0009\", \"OrderStatus\": \"Done\", \"DateOfOrder\": \"2026-11-21T12:00:00Z\", \"OfferOrderDetails\": [] } },")));
            // No offer is delivered at this place, so the test waits for the empty-list text
            // rather than for a title.
            var screen = OpenOffers(device, "Athens International Airport", "no available offers");

            Assert.Contains("row: There are no available offers in your area.", screen);
            device.Send("tap UPCOMING");
            // With no upcoming orders, the pull-to-refresh placeholder shows instead of rows.
            Assert.Contains("row: No available data. | please pull to refresh", device.Screen);
            device.Send("tap COMPLETED");
            // Past orders still list at a place with no offers, so the completed list does not
            // depend on the delivery location.
            Assert.Contains("row: COMPLETED | Two pita wraps and fries | Souvlaki for two", device.WaitFor("Souvlaki"));
        }

        [Fact]
        public void Without_a_location_the_offers_page_says_so_and_shows_the_error_placeholder()
        {
            // The device option turns location off, so every lookup of the current position fails.
            using var device = SignedIn("--gps off");
            // Each layout of the home screen recenters the map, and each recenter warns once.
            void Dismiss()
            {
                // Each pass waits briefly for the warning and taps OK while it shows, up to ten
                // times. The loop stops at the first pass where the warning does not appear, so
                // any number of warnings up to ten is handled.
                for (var i = 0; i < 10 && device.WaitFor("Your GPS seems to be disabled", 2).Contains("Your GPS seems to be disabled"); i++)
                {
                    device.Send("tap OK");
                }
            }
            Dismiss();
            device.Send("tap menu_food.png");
            for (var i = 0; i < 4; i++)
            {
                device.Send("tap SKIP");
            }
            device.Send("tap GOT IT");
            // Closing the walkthrough brings the home screen back, and with it more warnings.
            Dismiss();

            device.Send("tap af_history.png");
            // Without a location, the offer lookup fails with a dialog, yet the completed orders
            // from the server data still load behind it.
            var screen = device.WaitFor("popup: DialogPopup");
            Assert.Contains("label: An error has occured while querying for your location.", screen);
            Assert.Contains("row: COMPLETED | Two pita wraps and fries | Souvlaki for two", screen);
            device.Send("tap Ok");
            // After the dialog, the offers tab shows the error placeholder rather than the
            // empty-area one.
            Assert.Contains("row: We are sorry, but an error has occured | please pull to refresh", device.Send("tap OFFERS"));
        }

        [Fact]
        public void Items_are_counted_up_and_down_into_the_button_total_and_none_chosen_is_refused()
        {
            using var device = SignedIn();
            OpenOffers(device, "Larissis Station", "Meze at Plaka");
            device.Send("tap Meze at Plaka");
            device.WaitFor("row: Tzatziki");

            // With no item counted, the add button is refused with a popup.
            device.Send("tap ADD TO BASKET");
            Assert.Contains("label: No items chosen", device.Screen);
            device.Send("tap Ok");
            device.Send("tap +");
            device.Send("tap +");
            device.Send("tap +");
            // Three taps of + and one of - leave a count of 2, and 2 × €4.50 = €9.00 appears in
            // the button label.
            var screen = device.Send("tap -");
            Assert.Contains("row: Tzatziki | Yoghurt, cucumber and garlic | €4.50 | - | 2 | +", screen);
            Assert.Contains("button: ADD TO BASKET (€9.00)", screen);
            // The button's text changes with the total, so the tap has to name the full label.
            Assert.Contains("page: OrderPage", device.Send("tap ADD TO BASKET (€9.00)"));
        }

        [Fact]
        public void The_basket_changes_its_total_and_refuses_to_go_on_empty()
        {
            using var device = SignedIn();
            var screen = OpenBasket(device);

            // The basket starts with the single item that OpenBasket added.
            Assert.Contains("row: Tzatziki | Yoghurt, cucumber and garlic | €4.50 | - | 1 | +", screen);
            // One more gives 2 × €4.50 = €9.00, and two taps of - then bring the total down to
            // €0.00.
            Assert.Contains("button: CONTINUE (€9.00)", device.Send("tap +"));
            device.Send("tap -");
            Assert.Contains("button: CONTINUE (€0.00)", device.Send("tap -"));
            Assert.Contains("label: No items chosen", device.Send("tap CONTINUE (€0.00)"));
            device.Send("tap Ok");
            device.Send("tap +");
            // One tap of + restores €4.50, and the basket moves on to the summary.
            Assert.Contains("page: OrderSummaryPage", device.Send("tap CONTINUE (€4.50)"));
        }

        [Fact]
        public void The_summary_quotes_the_delivery_and_asks_for_a_card_to_verify_the_order()
        {
            using var device = SignedIn();
            OpenBasket(device);
            device.Send("tap CONTINUE (€4.50)");
            // The order button shows once the delivery quote has loaded. Carriage returns are
            // stripped so that the label pairs below, each split by a newline and indentation,
            // match on any line ending.
            var screen = device.WaitFor("button: ORDER (€6.56)").Replace("\r", "");

            Assert.Contains("row: Tzatziki | Yoghurt, cucumber and garlic | Q1 | €4.50", screen);
            Assert.Contains("label: Deligianni 31, Athina 104 38", screen);
            // The delivery of €2.06 plus the items' €4.50 gives the €6.56 total.
            Assert.Contains("label: Delivery costs\n  label: €2.06", screen);
            Assert.Contains("label: Total costs\n  label: €6.56", screen);
            Assert.Contains("label: Payment method\n  label: Cash", screen);
            Assert.Contains("label: Verification method\n  label: Add Payment", screen);

            // Payment is cash, yet the order is refused until a card is added for verification.
            Assert.Contains("label: Please add a card to verify your order.", device.Send("tap ORDER (€6.56)"));
            device.Send("tap Ok");
            device.Send("tap Verification method");
            Assert.Contains("label: SELECT A VERIFICATION METHOD", device.WaitFor("SELECT A VERIFICATION METHOD"));
            Assert.Contains("page: OrderSummaryPage", device.Send("back"));
        }

        [Fact]
        public async Task Placed_orders_open_read_only_and_a_card_order_stays_unpaid_until_billing_pays_it()
        {
            using var device = SignedIn();
            var api = new ApiServices(new MemorySettings()) { ServerUrl = device.ServerUrl + "/" };
            await api.Login("+306900000001", "secret1");
            // The API client signs in as the same passenger and adds a card made from the given
            // number, so the card order below has a card.
            await api.AddCard(await LibraryTests.CardToken(device.ServerUrl, api, "5555555555554444"));

            // The server refuses an empty item list with the same message the device shows.
            var error = await Assert.ThrowsAsync<ClientException>(() => Order(api, 2, new List<Tuple<int, int>>(), PaymentMethodExtended.Cash));
            Assert.Contains("No items chosen.", error.Message);
            var cash = await Order(api, 2, new List<Tuple<int, int>> { Tuple.Create(21, 2) }, PaymentMethodExtended.Cash);
            Assert.Equal(OfferOrderStatus.Pending, cash.OrderStatus);
            Assert.Equal(6.40m, cash.OrderPrice);
            // The price of the cash order is its item price plus the delivery price.
            Assert.Equal(cash.OrderPrice + cash.DeliveryPrice, cash.Price);
            var card = await Order(api, 1, new List<Tuple<int, int>> { Tuple.Create(12, 1) }, PaymentMethodExtended.CreditCard, "card_1");
            // The card order fails its payment capture, yet it is still returned among the past
            // orders.
            Assert.Equal(OfferOrderStatus.PaymentCaptureFailed, card.OrderStatus);
            Assert.Contains(card.Id, (await api.GetPastOrders()).Select(o => o.Id));

            OpenOffers(device, "Larissis Station", "Meze at Plaka");
            device.Send("tap COMPLETED");
            // The device lists the failed card order under COMPLETED and the pending cash order
            // under UPCOMING.
            Assert.Contains("row: PAYMENTCAPTUREFAILED | Six small plates from the taverna's kitchen | Meze at Plaka", device.WaitFor("PAYMENTCAPTUREFAILED"));
            device.Send("tap UPCOMING");
            Assert.Contains("row: Pending | Two pita wraps and fries | Souvlaki for two", device.WaitFor("Pending"));
            device.Send("tap Souvlaki for two");
            var screen = device.WaitFor("row: Pork souvlaki");
            Assert.Contains("row: Pork souvlaki | Pita, tomato, onion, tzatziki | Q2 | €6.40", screen);
            // A placed order opens read-only: its status replaces the order button, which is
            // disabled.
            Assert.Contains("button: PENDING (disabled)", screen);
            // A cash order carries no card, and a placed order shows none.
            Assert.Contains("label: Verification method\n  label: Add Payment", device.Send("wait 2"));

            using var http = new HttpClient();
            (await http.PostAsync($"{device.ServerUrl}/billing/offer-orders/{card.Id}/paid", null)).EnsureSuccessStatusCode();
            // Once billing reports the card order paid, it moves to the upcoming orders with the
            // Pending status.
            Assert.Equal(OfferOrderStatus.Pending, (await api.GetUpcomingOrders()).Single(o => o.Id == card.Id).OrderStatus);
        }

        /// <summary>
        /// Places an order at the current time, using Larissis as both the location and the address
        /// text. The last two arguments are passed as null.
        /// </summary>
        private static Task<OfferOrderViewModel> Order(ApiServices api, long offerId, List<Tuple<int, int>> items, PaymentMethodExtended payment, string cardId = null) =>
            api.CreateOfferOrderFromClientApp(offerId, DateTime.UtcNow, Larissis, Larissis.Address, items, payment, cardId, null, null);

        /// <summary>
        /// Waits for the food menu button, so callers start on the home screen. The caller disposes
        /// the session.
        /// </summary>
        private static DeviceSession SignedIn(string deviceOptions = null, Action<string> prepareServerData = null)
        {
            var device = new DeviceSession(prepareServerData, deviceOptions);
            SignUpTests.SignIn(device, "6900000001", "secret1");
            device.WaitFor("button: menu_food.png");
            return device;
        }

        /// <summary>
        /// Expects a first visit to the food menu: it taps SKIP on four pages and then GOT IT,
        /// which leaves the delivery location screen open.
        /// </summary>
        private static void SkipWalkthrough(DeviceSession device)
        {
            device.Send("tap menu_food.png");
            for (var i = 0; i < 4; i++)
            {
                device.Send("tap SKIP");
            }
            device.Send("tap GOT IT");
        }

        /// <summary>The offers delivered to a place of the quick links, once the text shows.</summary>
        private static string OpenOffers(DeviceSession device, string place, string text)
        {
            SkipWalkthrough(device);
            device.Send("tap Set Delivery Location");
            device.Send("tap " + place);
            return device.WaitFor(text);
        }

        /// <summary>The basket with one Tzatziki of the meze offer at Larissis Station.</summary>
        private static string OpenBasket(DeviceSession device)
        {
            OpenOffers(device, "Larissis Station", "Meze at Plaka");
            device.Send("tap Meze at Plaka");
            device.WaitFor("row: Tzatziki");
            device.Send("tap +");
            // One tap of + makes the total €4.50, which is part of the button's label.
            device.Send("tap ADD TO BASKET (€4.50)");
            return device.WaitFor("page: OrderPage");
        }
    }
}
