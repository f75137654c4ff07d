/*
 * First-launch tests: before the welcome page the app must download each car class image from the
 * server into the device cache, and if one is missing on the server it shows an error dialog and
 * closes.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace LorneTix.Tests
{
    public class StartTests
    {
        [Fact]
        public void The_app_caches_the_car_images_and_opens_the_welcome_page()
        {
            using var device = new DeviceSession();

            var screen = device.WaitFor("page: WelcomePage");

            Assert.Contains("page: WelcomePage", screen);
            Assert.Contains("button: NEXT", screen);
            // Names are sorted, so the comparison does not depend on directory order.
            var cached = Directory.GetFiles(Path.Combine(device.DeviceFolder, "cache", "imgcache")).Select(Path.GetFileName).OrderBy(x => x);
            Assert.Equal(new[] { "carclass_boat.png", "carclass_econ.png", "carclass_luxury.png", "carclass_suv.png", "carclass_taxi.png", "carclass_van.png" }, cached);
        }

        [Fact]
        public void A_car_image_missing_on_the_server_shows_an_error_then_closes_the_app()
        {
            // The image is deleted from the server's data copy before the server starts.
            using var device = new DeviceSession(data => File.Delete(Path.Combine(data, "assets", "carclass_van.png")));

            var screen = device.WaitFor("popup: DialogPopup");

            Assert.Contains("label: Error downloading assets. Please try again.", screen);
            Assert.Contains("page: InitializePage", screen);
            screen = device.Send("tap OK");
            Assert.Contains("app closed", screen);
        }
    }
}
