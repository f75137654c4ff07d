/*
 * Tests ApiServices against a LoopbackServer, which replies with the status and body set by Answer
 * and records each request it receives. The constructor points ServerUrl at the loopback with a
 * {0} slot in the path, so the tests can see which environment a call went to, and points
 * LocalEnvironmentUrl at a separate "local/" path. Each test sets a reply, makes one library call,
 * and then checks the recorded path, query, body or Authorization header, the state kept on
 * ApiServices, or the exception thrown. xUnit creates a new instance for each test, so each test
 * gets its own server, and Dispose shuts that server down.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Rensaria.Services;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Exceptions;
using Xunit;

namespace LorneTix.Tests
{
    public class ApiServicesTests : IDisposable
    {
        /// <summary>
        /// Token reply with both tokens and a confirmed phone number, enough for Login to leave the
        /// library authorised.
        /// </summary>
        private const string TokenBody = "{\"UserId\":\"u1\",\"access_token\":\"at\",\"refresh_token\":\"rt\",\"PhoneNumberConfirmed\":\"True\"}";

        private readonly LoopbackServer _server = new LoopbackServer();
        private readonly MemorySettings _settings = new MemorySettings();
        private readonly ApiServices _api;

        public ApiServicesTests()
        {
            // The {0} slot is filled from the username's environment prefix. The data below show
            // "stage" giving "/api-stage/" and no prefix giving "/api/".
            _api = new ApiServices(_settings) { ServerUrl = _server.Url + "api{0}/", LocalEnvironmentUrl = _server.Url + "local/" };
        }

        public void Dispose() => _server.Dispose();

        [Theory]
        [InlineData("stage:5551234", "/api-stage/TOKEN", "5551234", "stage")]
        [InlineData("78243#5551234", "/api-stage/TOKEN", "5551234", "stage")]
        [InlineData("56225#5551234", "/local/TOKEN", "5551234", "local")]
        [InlineData("12#5551234", "/api/TOKEN", "12%235551234", null)]
        [InlineData("5551234", "/api/TOKEN", "5551234", null)]
        public async Task The_environment_prefix_of_the_username_chooses_the_server_and_is_stripped(string username, string path, string sentName, string environment)
        {
            // Answer sets the status and body of the server's reply.
            _server.Answer(200, TokenBody);

            await _api.Login(username, "secret");

            var request = _server.Requests.Single();
            Assert.Equal(path, request.Path);
            // The trailing "&" ends the match at the field boundary. An unrecognised prefix such
            // as "12#" is not stripped, and its "#" is form-encoded, so the server receives
            // "12%235551234".
            Assert.Contains("username=" + sentName + "&", request.Body);
            // Environment stays null when no prefix is recognised.
            Assert.Equal(environment, _api.Environment);
            Assert.True(_api.IsAuthorized);
        }

        [Fact]
        public async Task The_stored_environment_chooses_the_server_of_later_calls_with_the_bearer_token()
        {
            _server.Answer(200, TokenBody);
            await _api.Login("test:5551234", "secret");
            _server.Answer(200, "{}");

            // Login has recorded two requests by now, so the call under test is the last one.
            await _api.GetClientStatus();

            var request = _server.Requests.Last();
            // The stored "test" environment fills the {0} slot, and the endpoint path follows the
            // server URL.
            Assert.Equal("/api-test/api/Client/GetClientStatus", request.Path);
            Assert.Equal("Bearer at", request.Authorization);
        }

        [Fact]
        public async Task Http_failures_map_to_the_library_exceptions()
        {
            _server.Answer(400, "bad input");
            var client = await Assert.ThrowsAsync<ClientException>(() => _api.GetClientStatus());
            Assert.Equal("bad input", client.Message);
            // Error carries the HTTP reason phrase of the 400 status, while Message carries the
            // body.
            Assert.Equal("Bad Request", client.Error);

            _server.Answer(401, "");
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => _api.GetClientStatus());
            _server.Answer(403, "");
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => _api.GetClientStatus());

            // A 402 body is read as JSON, and its StatusCode and Message are copied onto the
            // BusinessException.
            _server.Answer(402, "{\"StatusCode\":\"NEXMO_10\",\"Message\":\"Too many requests\"}");
            var business = await Assert.ThrowsAsync<BusinessException>(() => _api.GetClientStatus());
            Assert.Equal("NEXMO_10", business.StatusCode);
            Assert.Equal("Too many requests", business.Message);

            _server.Answer(500, "server down");
            // Any other status becomes a plain Exception with the body as its message, wrapping
            // Refit's ApiException.
            var other = await Assert.ThrowsAsync<Exception>(() => _api.GetClientStatus());
            Assert.Equal("server down", other.Message);
            Assert.IsType<Refit.ApiException>(other.InnerException);
        }

        [Fact]
        public async Task Pickup_dates_and_times_are_written_in_the_invariant_calendar_whatever_the_device_culture()
        {
            var culture = CultureInfo.CurrentCulture;
            // th-TH uses the Thai Buddhist calendar by default, so culture-sensitive formatting
            // would write 2026 as year 2569.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            try
            {
                var pickup = new DateTime(2026, 12, 13, 18, 5, 0);
                _server.Answer(200, "{}");
                await _api.GetAvailableServicesV2(pickup, new TorrizoLocationViewModel(), new TorrizoLocationViewModel(), true);

                // The query must carry the Gregorian date and 24-hour time, whatever the current
                // culture.
                Assert.Contains("Date=2026-12-13&PickupDateTime.Time=18:05", _server.Requests.Single().Query);
                var written = TorrizoDateTimeViewModel.FromDateTime(pickup);
                Assert.Equal(("2026-12-13", "18:05"), (written.Date, written.Time));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Timed_positions_decode_as_they_were_encoded()
        {
            var positions = new[]
            {
                new TimedPosition { Lat = 37.97551, Lng = 23.73482, DateTime = new DateTimeOffset(2026, 12, 13, 18, 5, 0, TimeSpan.FromHours(2)), Accuracy = 12 },
                new TimedPosition { Lat = 37.98102, Lng = 23.73101, DateTime = new DateTimeOffset(2026, 12, 13, 18, 5, 30, TimeSpan.FromHours(2)), Accuracy = 5 }
            };

            // Encoding and then decoding must return every latitude, longitude, timestamp with its
            // offset, and accuracy unchanged, in order.
            var decoded = GoogleMapsHelpers.DecodeWithTimestamps(GoogleMapsHelpers.EncodeCoordinates(positions)).ToList();

            Assert.Equal(positions.Select(p => (p.Lat, p.Lng, p.DateTime, p.Accuracy)), decoded.Select(p => (p.Lat, p.Lng, p.DateTime, p.Accuracy)));
        }
    }
}
