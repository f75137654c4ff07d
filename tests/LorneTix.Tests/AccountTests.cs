/*
 * Drives the app's account pages through a DeviceSession, sending text commands such as tap, type,
 * answer and wait and asserting on the screen text each command returns. SignIn goes through
 * SignUpTests.SignIn, checks that the main page is shown and then opens the side menu, so each
 * test starts from the menu's screen. Seed builds an action, handed to the DeviceSession
 * constructor, that edits users.json in the backend's data folder by plain text replacement. Each
 * test creates its own DeviceSession and disposes of it through a using declaration.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace LorneTix.Tests
{
    /// <summary>
    /// The side menu's account pages on the device against the backend stand-in: profile, wallet
    /// and cards, promo codes, settings, contact and legal.
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// Returns the side menu's screen text rather than the main page's, so callers can assert
        /// on menu entries such as the user's name or the Settings button. A failed sign-in stops
        /// the test at the Contains check, before the menu is tapped.
        /// </summary>
        private static string SignIn(DeviceSession device, string phone = "6900000001", string password = "secret1")
        {
            Assert.Contains("page: MainPage", SignUpTests.SignIn(device, phone, password));
            return device.Send("tap burger_onmap.png");
        }

        /// <summary>
        /// string.Replace changes every occurrence and leaves the file unchanged when from is
        /// absent. A seed whose text no longer matches users.json therefore has no effect, and only
        /// the later assertions fail.
        /// </summary>
        private static Action<string> Seed(string from, string to) =>
            data => File.WriteAllText(Path.Combine(data, "users.json"), File.ReadAllText(Path.Combine(data, "users.json")).Replace(from, to));

        [Fact]
        public void The_profile_refuses_an_email_in_use_and_a_wrong_password_then_saves_the_photo_name_and_password()
        {
            // A fresh GUID name keeps each run's picture apart in the shared temp folder; the path
            // reaches the session as the --photo argument.
            var photo = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(photo, Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAIAAACQkWg2AAAAFklEQVR4nGM4Y2xMEmIY1TCqYfhqAABHizIQlvhFxwAAAABJRU5ErkJggg=="));
            // Eleni's profile has no calling code on record.
            using var device = new DeviceSession(data =>
                {
                    // Gives another user the email that the profile edit tries first, so the first
                    // SAVE meets an email that is already in use.
                    Seed("\"FirstName\": \"Nikos\",", "\"FirstName\": \"Nikos\", \"Email\": \"nikos@example.com\",")(data);
                    Seed("\"PhoneNumberCountryCode\": \"+30\", \"PhoneNumber\": \"6900000001\"", "\"PhoneNumberCountryCode\": \"\", \"PhoneNumber\": \"6900000001\"")(data);
                },
                "--photo \"" + photo + "\"");
            SignIn(device);
            device.Send("tap Eleni");
            device.Send("tap Edit");

            device.Send("type EmailEntry nikos@example.com");
            Assert.Contains("label: Error updating profile. Email exists.", device.Send("tap SAVE"));
            device.Send("tap Ok");
            device.Send("tap Change password");
            device.Send("type CurrentPasswordEntry wrong1");
            device.Send("type NewPasswordEntry secret2");
            // SAVE turns disabled as soon as the confirmation differs from the new password.
            Assert.Contains("button: SAVE (disabled)", device.Send("type ConfirmPasswordEntry secret3"));
            device.Send("type ConfirmPasswordEntry secret2");
            // The wrong current password only fails once the entries match and SAVE is tapped; the
            // dialog must be dismissed with Ok before the form can be used again.
            Assert.Contains("label: \"Incorrect password.\"", device.Send("tap SAVE"));
            device.Send("tap Ok");
            device.Send("type CurrentPasswordEntry secret1");
            // A successful change closes the password form, and the Change password button shows
            // again.
            Assert.Contains("button: Change password", device.Send("tap SAVE"));

            Assert.Contains("sheet: Choose from File or take Photo ?", device.Send("tap client_default_avatar_white.png"));
            device.Send("answer File");
            // The avatar URL is known only up to the server's avatars folder, so WaitFor waits for
            // the upload. Matches later requires a .png name that runs to the end of the line.
            var avatar = "image: " + device.ServerUrl + "/avatars/";
            device.WaitFor(avatar);
            device.Send("type EmailEntry eleni.p@example.com");
            device.Send("type FirstNameEntry Elena");
            var screen = device.Send("tap SAVE");
            // After SAVE the entries are read-only again and show the new first name.
            Assert.Contains("entry [FirstNameEntry]: \"Elena\" (disabled)", screen);
            Assert.Matches(avatar + @"\S+\.png\n", screen);
            // Back from an edit asks once before the changes are dropped.
            device.Send("tap Edit");
            device.Send("type FirstNameEntry Helen");
            Assert.Contains("Changes will be lost", device.Send("tap back.png"));
            screen = device.Send("answer Yes");
            // Answering Yes must not bring the question back. The form then returns to the saved
            // name, which shows that the unsaved edit was dropped.
            Assert.DoesNotContain("Changes will be lost", screen);
            Assert.Contains("entry [FirstNameEntry]: \"Elena\" (disabled)", device.WaitFor("(disabled)"));
            device.Send("tap back.png");
            // The menu header shows the uploaded avatar as well.
            Assert.Contains(avatar, device.Send("tap burger_onmap.png"));

            device.Send("tap Elena");
            Assert.Contains("page: WelcomePage", device.Send("tap SIGN OUT"));
            // Signing in with secret2 shows that the password change was stored on the backend.
            Assert.Contains("label: Elena", SignIn(device, password: "secret2"));
            File.Delete(photo);
        }

        [Fact]
        public void The_wallet_adds_a_card_through_Stripe_refuses_an_invalid_one_and_deletes_the_card_and_PayPal()
        {
            // Replace changes each match, so every users.json record holding this password text
            // gets the PayPal account.
            using var device = new DeviceSession(Seed("\"Password\": \"secret1\",", "\"Password\": \"secret1\", \"PayPal\": { \"Account\": \"eleni@example.com\" },"));
            SignIn(device);
            Assert.Contains("row: eleni@example.com", device.Send("tap Payment"));
            device.Send("tap ADD PAYMENT METHOD");
            var screen = device.Send("tap Paypal Account");
            // The device log shows the PayPal consent as cancelled, and the app stays on the add
            // page without adding an account.
            Assert.Contains("device: paypal: future payments Cancelled", screen);
            Assert.Contains("page: AddPaymentMethodPage", screen);

            device.Send("tap Credit Card");
            // The dot inside the number is flagged while the number is typed.
            Assert.Contains("label: Invalid card number", device.Send("type CardNumberEntry 5555 5555 5555.4444"));
            device.Send("type CardNumberEntry 5555 5555 5555 4444");
            // Month 13 is accepted by the entry but refused on ADD CARD. Once the month is fixed,
            // the one-digit CVV makes token retrieval fail, and the card is added only with CVV
            // 123.
            device.Send("type ExpDateEntry 13/30");
            device.Send("type CvvEntry 1");
            device.Send("type NameEntry Eleni Pappa");
            Assert.Contains("label: Invalid expiration month", device.Send("tap ADD CARD"));
            device.Send("tap Ok");
            device.Send("type ExpDateEntry 12/30");
            Assert.Contains("label: Could not retrieve token.", device.Send("tap ADD CARD"));
            device.Send("tap Ok");
            device.Send("type CvvEntry 123");
            screen = device.Send("tap ADD CARD");
            Assert.Contains("page: WalletPage", screen);
            // The newlines and two-space indents pin the order: Cash first, then the new card by
            // its last four digits, then PayPal.
            Assert.Contains("row: Cash\n  row: **** 4444\n  row: eleni@example.com", screen);

            // Each delete asks for confirmation, and both rows must be gone afterwards.
            device.Send("tap close in **** 4444");
            device.Send("answer Yes");
            device.Send("tap close in eleni@example.com");
            screen = device.Send("answer Yes");
            Assert.DoesNotContain("**** 4444", screen);
            Assert.DoesNotContain("eleni@example.com", screen);
        }

        [Fact]
        public void A_promo_code_is_checked_as_typed_an_unknown_one_refused_and_a_good_one_redeemed()
        {
            using var device = new DeviceSession();
            SignIn(device);
            device.Send("tap Promotions");

            device.Send("type promoCodeEntry NOSUCHCODE");
            // The wait lets the as-you-type check run without any tap. An unknown code shows the
            // error and keeps ACTIVATE disabled.
            var screen = device.Send("wait 2");
            Assert.Contains("label: Invalid promo code", screen);
            Assert.Contains("button: ACTIVATE (disabled)", screen);
            device.Send("type promoCodeEntry WELCOME10");
            // The trailing newline matches only when no "(disabled)" follows on the same line, so
            // this waits until the known code enables the button.
            device.WaitFor("button: ACTIVATE\n");
            screen = device.Send("tap ACTIVATE");
            // A freshly redeemed code shows zero uses out of a maximum of three, and its expiry
            // below that.
            Assert.Contains("label: Times used / maximum uses:\n  label: 0\n  label: /\n  label: 3", screen);
            Assert.Contains("label: 31/12/2030 23:59", screen);
        }

        [Fact]
        public void Settings_in_the_dev_environment_reset_the_push_token_and_set_the_ride_times_and_contact_and_legal_leave_the_app()
        {
            using var device = new DeviceSession();
            // With the plain phone number the menu has no Settings entry. Signing in again with
            // the 338# prefix shows it, and the settings page reports the dev environment.
            Assert.DoesNotContain("button: Settings", SignIn(device));
            device.Send("tap Eleni");
            device.Send("tap SIGN OUT");
            Assert.Contains("button: Settings", SignIn(device, "338#6900000001"));
            Assert.Contains("label: Environment: dev", device.Send("tap Settings"));
            // The push token sits in a prefs folder JSON file named after its Preferences store.
            // The file must already exist at this point, or ReadAllText throws.
            var tokens = Path.Combine(device.DeviceFolder, "prefs", "Plugin.FirebasePushNotification.json");
            var before = File.ReadAllText(tokens);
            device.Send("tap Reset Firebase Token");
            // Resetting the token must change the stored file's text.
            Assert.NotEqual(before, File.ReadAllText(tokens));
            device.Send("type Schedule Ride time step in minutes 15");
            // Tapping the switch turns the time constraint off.
            Assert.Contains("switch: off", device.Send("tap switch after Schedule Ride time constraint"));

            // The time slider of a scheduled ride steps by a quarter, from now rather than two hours ahead.
            device.Send("back");
            device.Send("tap burger_onmap.png");
            device.Send("tap Schedule Ride");
            BookingTests.ToPiraeus(device);
            // At a 15-minute step a day has 96 slots, numbered 0 to 95, and the group captures the
            // slider's lowest slot.
            var slider = Regex.Match(device.Send("tap SCHEDULE RIDE"), @"slider: \d+ \((\d+)\.\.95\)");
            Assert.True(slider.Success);
            // For example, at 10:00 the clock reads 600 minutes, so the lowest slot times 15 must
            // be under 660, that is slot 43 or lower. A two-hour lead would start at slot 48
            // (12:00) and fail.
            Assert.True(int.Parse(slider.Groups[1].Value) * 15 < DateTime.Now.TimeOfDay.TotalMinutes + 60);
            device.Send("tap Cancel");
            device.Send("tap burger_onmap.png");
            device.Send("tap Contact us");
            device.Send("type NameEntry Eleni");
            device.Send("type SubjectEntry Lost umbrella & hat");
            device.Send("type MessageEditor Left in car #3.");
            // The mail link carries & as %26 and # as %23, and the subject gains "from" and the
            // sender's name.
            Assert.Contains("device: browser: mailto:contact@rides.example?subject=Lost umbrella %26 hat from Eleni&body=Left in car %233.", device.Send("tap EMAIL US"));
            // The dialled number is the shown number with its spaces removed.
            Assert.Contains("device: dial: +302105550100", device.Send("tap +30 210 555 0100"));
            device.Send("tap Legal");
            Assert.Contains("device: browser: https://www.rides.example/terms", device.Send("tap Terms and Conditions"));
            Assert.Contains("device: browser: https://www.rides.example/privacy", device.Send("tap Privacy Policy"));
        }
    }
}
