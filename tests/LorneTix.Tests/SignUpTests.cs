/*
 * UI tests that drive a DeviceSession with text commands such as "type" and "tap" and check the
 * screen text each command returns. SMS verification codes are not read from the device but from
 * the server console output, matched by a regular expression in LastCode. EnterCode fills the six
 * code fields one digit at a time, and SignIn walks the welcome pages up to the password step,
 * returning the screen so callers can check the result. Server console commands block, unblock and
 * delete the account while the app is running.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace LorneTix.Tests
{
    /// <summary>
    /// Sign-up, sign-in, password reset and the home screen, on the device against the backend
    /// stand-in, typed as a passenger would.
    /// </summary>
    public class SignUpTests
    {
        /// <summary>The last code the backend's console shows for the number, once it shows one.</summary>
        private static string LastCode(DeviceSession device, string phone)
        {
            // The national number is given without a prefix; the pattern adds an escaped +30 and
            // captures the six-digit code.
            var sms = @"SMS to \+30" + phone + @": your code is (\d{6})";
            // Polls for up to 50 × 100 ms (about 5 s). Last then takes the newest code, since
            // earlier codes for the same number may remain in the output; if none ever appeared,
            // Last throws.
            for (var i = 0; i < 50 && !Regex.IsMatch(device.ServerOutput, sms); i++)
            {
                System.Threading.Thread.Sleep(100);
            }

            return Regex.Matches(device.ServerOutput, sms).Last().Groups[1].Value;
        }

        private static string EnterCode(DeviceSession device, string code)
        {
            // The code must have at least six characters; each digit goes into its own field,
            // Digit1 to Digit6.
            for (var i = 0; i < 6; i++)
            {
                device.Send($"type Digit{i + 1} {code[i]}");
            }

            return device.Send("tap rightArrowWhite.png");
        }

        internal static string SignIn(DeviceSession device, string phone, string password)
        {
            device.WaitFor("page: WelcomePage");
            device.Send("type PhoneNumberEntry " + phone);
            device.Send("tap NEXT");
            // The number must already belong to an account, so NEXT leads to WelcomeBackPage and
            // not to verification.
            Assert.Contains("page: WelcomeBackPage", device.WaitFor("page: WelcomeBackPage"));
            device.Send("type PasswordEntry " + password);
            return device.Send("tap SIGN IN");
        }

        [Fact]
        public void A_new_number_signs_up_with_the_SMS_code_and_reaches_the_home_screen()
        {
            using var device = new DeviceSession();
            device.WaitFor("page: WelcomePage");
            device.Send("tap CountryCodeButton");
            Assert.Contains("row: Cyprus", device.Send("type Search country cyp"));
            Assert.Contains("button: +357 [CountryCodeButton]", device.Send("tap Cyprus"));
            device.Send("tap CountryCodeButton");
            // Switching back to Greece matters: LastCode looks for the SMS under the +30 prefix.
            device.Send("tap Greece");
            // A three-digit number shows the error label and leaves NEXT disabled.
            Assert.Contains("label: Wrong mobile number", device.Send("type PhoneNumberEntry 123"));
            Assert.Contains("button: NEXT (disabled)", device.Screen);
            device.Send("type PhoneNumberEntry 6955500001");

            Assert.Contains("page: VerifyPhoneNumberPage", device.Send("tap NEXT"));
            Assert.Contains("page: RegistrationEmailPage", EnterCode(device, LastCode(device, "6955500001")));
            device.Send("type EmailEntry nick@example.com");
            Assert.Contains("page: RegistrationPasswordPage", device.Send("tap rightArrowWhite.png"));
            device.Send("type PasswordEntry pass123");
            device.Send("type PasswordConfirmEntry pass123");
            Assert.Contains("page: RegistrationNamePage", device.Send("tap rightArrowWhite.png"));
            device.Send("type NameEntry Nick");
            device.Send("type SurnameEntry Andreou");
            Assert.Contains("page: RegistrationPersonalDataPage", device.Send("tap rightArrowWhite.png"));
            // Tapping the terms entry is expected to open the device browser rather than an in-app
            // page.
            Assert.Contains("device: browser: https://www.lornetix.com/terms", device.Send("tap Terms & Conditions"));
            device.Send("type genderPicker Male");
            device.Send("type Age 30");
            device.Send("tap check");
            var screen = device.Send("tap done.png");

            Assert.Contains("page: MainPage", screen);
            // The driver pin appears after the main page loads, so the test waits for it before
            // checking the map centre and pin position.
            screen = device.WaitFor("pin DRIVER");
            Assert.Contains("map: 37.9838,23.7275 | pin DRIVER 37.9755,23.7348", screen);
            Assert.Contains("row: [favorite_tab_inactive.png] | Athens International Airport", screen);
        }

        [Fact]
        public void Wrong_codes_are_refused_then_end_the_request_and_a_new_one_comes_too_soon()
        {
            using var device = new DeviceSession();
            device.WaitFor("page: WelcomePage");
            device.Send("type PhoneNumberEntry 6955500002");
            device.Send("tap NEXT");

            Assert.Contains("label: Wrong verification number", EnterCode(device, "000000"));
            device.Send("tap Ok");
            // The second wrong code's screen is not checked; only the third ends the request.
            EnterCode(device, "111111");
            device.Send("tap Ok");
            Assert.Contains("label: The wrong code was provided too many times", EnterCode(device, "222222"));
            Assert.Contains("page: WelcomePage", device.Send("tap Ok"));

            device.Send("type PhoneNumberEntry 6955500002");
            device.Send("tap NEXT");
            // Right after the failed request, the same number still reaches verification.
            Assert.Contains("page: VerifyPhoneNumberPage", device.Screen);
            device.Restart();
            device.WaitFor("page: WelcomePage");
            device.Send("type PhoneNumberEntry 6955500002");
            // After a restart, a further request for the number is refused with a wait message.
            Assert.Contains("alert: Info | Please try again in 5 minutes.", device.Send("tap NEXT"));
        }

        [Fact]
        public void A_known_number_signs_in_with_its_password_restarts_at_home_hears_of_a_block_and_leaves_when_deleted()
        {
            using var device = new DeviceSession();

            Assert.Contains("label: The user name or password is incorrect.", SignIn(device, "6900000001", "wrong1"));
            device.Send("tap Ok");
            device.Send("type PasswordEntry secret1");
            Assert.Contains("page: MainPage", device.Send("tap SIGN IN"));

            // The restart output and the following wait are joined, so MainPage showing in either
            // counts as starting on the home screen.
            Assert.Contains("page: MainPage", device.Restart() + device.WaitFor("page: MainPage"));
            // Each server command waits for its echo line before the app is checked for the block
            // dialog.
            device.ServerCommand("block +306900000001", "block: +306900000001");
            Assert.Contains("label: please contact us", device.WaitFor("YOUR ACCOUNT WAS BLOCKED"));
            device.Send("tap Ok");
            device.ServerCommand("unblock +306900000001", "unblock: +306900000001");
            Assert.Contains("page: MainPage", device.WaitFor("YOUR ACCOUNT WAS UN-BLOCKED"));
            device.Send("tap Ok");
            device.ServerCommand("delete +306900000001", "delete: +306900000001");
            Assert.Contains("label: YOUR ACCOUNT WAS DELETED", device.WaitFor("YOUR ACCOUNT WAS DELETED"));
            // After deletion, a restart must land on the welcome page instead of home.
            device.Restart();
            Assert.Contains("page: WelcomePage", device.WaitFor("page: WelcomePage"));
        }

        [Fact]
        public void A_forgotten_password_is_reset_by_SMS_and_the_new_one_signs_in()
        {
            using var device = new DeviceSession();
            device.WaitFor("page: WelcomePage");
            device.Send("type PhoneNumberEntry 6900000001");
            device.Send("tap NEXT");

            // The reset code is sent by SMS like a sign-up code and read the same way.
            Assert.Contains("page: VerifyPhoneNumberPage", device.Send("tap Forgot password?"));
            Assert.Contains("page: ResetPasswordPage", EnterCode(device, LastCode(device, "6900000001")));
            device.Send("type PasswordEntry newpass1");
            device.Send("type PasswordConfirmEntry newpass1");
            Assert.Contains("page: ResetPasswordSuccessPage", device.Send("tap rightArrowWhite.png"));
            Assert.Contains("page: WelcomeBackPage", device.Send("tap CONTINUE"));
            device.Send("type PasswordEntry newpass1");

            Assert.Contains("page: MainPage", device.Send("tap SIGN IN"));
        }

        [Fact]
        public void The_home_screen_toggles_a_favourite_and_its_menu_opens_the_pages()
        {
            using var device = new DeviceSession();
            SignIn(device, "6900000001", "secret1");
            device.WaitFor("Port of Piraeus");

            // Tapping the inactive star in the row turns it into a favourite.
            Assert.Contains("row: [favorite_tab.png] | Port of Piraeus", device.Send("tap favorite_tab_inactive.png in Port of Piraeus"));
            Assert.Contains("row: [favorite_tab.png] | Port of Piraeus | Akti Miaouli 10", device.Send("tap FAVORITES"));
            // Removing the only favourite leaves the FAVORITES list empty.
            Assert.Contains("row: No available data", device.Send("tap favorite_tab.png in Port of Piraeus"));

            // The menu shows the signed-in user's first name, which also opens the profile.
            Assert.Contains("label: Eleni", device.Send("tap burger_onmap.png"));
            Assert.Contains("page: WalletPage", device.Send("tap Payment"));
            device.Send("back");
            device.Send("tap burger_onmap.png");
            Assert.Contains("page: ProfilePage", device.Send("tap Eleni"));
        }
    }
}
