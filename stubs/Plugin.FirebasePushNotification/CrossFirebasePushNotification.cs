// Stand-in for Plugin.FirebasePushNotification: the device's push token lives in the
// "Plugin.FirebasePushNotification" preferences (key "FirebaseTokenKey"), and messages are fetched
// from the backend's push route (GET {DEVICE_SERVER_URL}/push/{token}) about once a second.
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification.Abstractions;
using Xamarin.Essentials;
using Xamarin.Essentials.Hosting;

namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new DevicePushNotification();

        private sealed class DevicePushNotification : IFirebasePushNotification
        {
            private const string Store = "Plugin.FirebasePushNotification";
            private const string TokenKey = "FirebaseTokenKey";
            private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
            private readonly object _lock = new object();
            private FirebasePushNotificationTokenEventHandler _tokenRefresh;
            private FirebasePushNotificationDataEventHandler _received;
            private FirebasePushNotificationResponseEventHandler _opened;
            private string _lastToken;
            private bool _tokenSeen;
            private bool _polling;

            public string Token => EnsureToken();

            public event FirebasePushNotificationTokenEventHandler OnTokenRefresh
            {
                add { lock (_lock) _tokenRefresh += value; }
                remove { lock (_lock) _tokenRefresh -= value; }
            }

            public event FirebasePushNotificationDataEventHandler OnNotificationReceived
            {
                add
                {
                    bool start;
                    lock (_lock)
                    {
                        _received += value;
                        start = !_polling && DeviceHost.ServerUrl != null;
                        _polling |= start;
                    }

                    if (start)
                    {
                        Task.Run(PollAsync);
                    }
                }
                remove { lock (_lock) _received -= value; }
            }

            public event FirebasePushNotificationResponseEventHandler OnNotificationOpened
            {
                add { lock (_lock) _opened += value; }
                remove { lock (_lock) _opened -= value; }
            }

            /// <summary>
            /// Returns the stored token, making and storing a new one when there is none. A token
            /// that is new or changed since last seen raises OnTokenRefresh.
            /// </summary>
            private string EnsureToken()
            {
                string token;
                FirebasePushNotificationTokenEventHandler refreshed = null;
                lock (_lock)
                {
                    token = Preferences.Get(TokenKey, null, Store);
                    var made = string.IsNullOrEmpty(token);
                    if (made)
                    {
                        token = Base64Url.EncodeToString(RandomNumberGenerator.GetBytes(48));
                        Preferences.Set(TokenKey, token, Store);
                    }

                    if (!_tokenSeen)
                    {
                        _tokenSeen = true;
                        _lastToken = made ? null : token;
                    }

                    if (token != _lastToken)
                    {
                        _lastToken = token;
                        refreshed = _tokenRefresh;
                    }
                }

                refreshed?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
                return token;
            }

            private async Task PollAsync()
            {
                while (true)
                {
                    string server;
                    lock (_lock)
                    {
                        server = DeviceHost.ServerUrl;
                        if (_received == null || server == null)
                        {
                            _polling = false;
                            return;
                        }
                    }

                    try
                    {
                        var json = await _http.GetStringAsync(server + "/push/" + Uri.EscapeDataString(EnsureToken())).ConfigureAwait(false);
                        foreach (var message in JsonNode.Parse(json).AsArray())
                        {
                            var args = new FirebasePushNotificationDataEventArgs(ToData(message.AsObject()));
                            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => _received?.Invoke(this, args));
                        }
                    }
                    catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
                    {
                        // The backend is not reachable now; the next round tries again.
                    }
                    catch (Exception e)
                    {
                        DeviceHost.Log("push", e.GetType().Name + ": " + e.Message);
                    }

                    await Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(false);
                }
            }

            private static IDictionary<string, object> ToData(JsonObject message)
            {
                var data = new Dictionary<string, object>();
                foreach (var pair in message)
                {
                    data[pair.Key] = pair.Value is JsonValue value && value.TryGetValue(out string text)
                        ? text
                        : pair.Value?.ToJsonString();
                }

                return data;
            }
        }
    }
}
