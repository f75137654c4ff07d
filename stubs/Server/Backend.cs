// Stand-in for the LorneTix backend's state and plumbing: users and their sign-in tokens in
// memory, seeded from data/, the JSON wire format of the booking API (PascalCase, enums as
// names), its error replies (400, 401, 402 with a status code) and push delivery: messages wait
// per device token until the phone stand-in fetches them from /push/{token}. Requests run one at
// a time, so handlers change the state without locks.
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Rensaria.Services.Abstractions.Models;

partial class Backend
{
    public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
    {
        Converters = { new StringEnumConverter() },
        DateTimeZoneHandling = DateTimeZoneHandling.Utc,
        NullValueHandling = NullValueHandling.Include
    };

    public readonly SemaphoreSlim Gate = new SemaphoreSlim(1);
    public readonly Random Random = new Random();
    public string DataFolder { get; }
    public List<User> Users { get; } = new List<User>();
    readonly Dictionary<string, User> _tokens = new Dictionary<string, User>();
    readonly Dictionary<string, List<Dictionary<string, string>>> _pushes = new Dictionary<string, List<Dictionary<string, string>>>();

    public Backend(string dataFolder)
    {
        DataFolder = dataFolder;
        Users.AddRange(Load<List<User>>("users.json"));
    }

    public T Load<T>(string file) => JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(DataFolder, file)), Settings);

    public static IResult Json(object value) => Results.Content(JsonConvert.SerializeObject(value, Settings), "application/json");

    public static async Task<T> Read<T>(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body);
        return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync(), Settings);
    }

    /// <summary>402 with the status code and message the library turns into a BusinessException.</summary>
    public static IResult Business(string code, string message = null) =>
        Results.Content(JsonConvert.SerializeObject(new { StatusCode = code, Message = message ?? code }), "application/json", statusCode: 402);

    /// <summary>400 whose body is a JSON string, as the library reads it into a ClientException.</summary>
    public static IResult BadRequest(string message) =>
        Results.Content(JsonConvert.SerializeObject(message), "application/json", statusCode: 400);

    public User Find(string countryCode, string phoneNumber) =>
        Users.FirstOrDefault(u => u.Identifier == countryCode + phoneNumber && !u.Deleted);

    public object IssueTokens(User user)
    {
        user.AccessToken = Guid.NewGuid().ToString("N");
        user.RefreshToken = Guid.NewGuid().ToString("N");
        _tokens[user.AccessToken] = user;
        return new
        {
            UserId = user.Id, userName = user.Identifier, access_token = user.AccessToken, refresh_token = user.RefreshToken,
            PhoneNumberConfirmed = user.Profile.PhoneNumberConfirmed.ToString(), EmailConfirmed = "False", Roles = user.Role, ClientHasAcceptedTC = "True",
            TorrizoDriverHasAcceptedTC = "True", IsSystemActive = "True", HasAcceptedTC = "True", ChangePassword = false,
            token_type = "bearer"
        };
    }

    /// <summary>The user whose access token the request carries, or null.</summary>
    public User Caller(HttpContext context)
    {
        var header = context.Request.Headers.Authorization.ToString();
        return header.StartsWith("Bearer ") && _tokens.TryGetValue(header.Substring(7).Trim(), out var user) ? user : null;
    }

    /// <summary>Routes of a group that answer 401 without a signed-in user.</summary>
    public RouteGroupBuilder Authorized(WebApplication app, string prefix) =>
        app.MapGroup(prefix).AddEndpointFilter(async (context, next) =>
            Caller(context.HttpContext) == null ? Results.Unauthorized() : await next(context));

    /// <summary>Queues a push for the user's device: Type, Data (a JSON string) and the stamps.</summary>
    public void Push(User user, string type, object data = null)
    {
        Record(user, type, data);
        if (string.IsNullOrEmpty(user.DeviceToken))
        {
            return;
        }
        if (!_pushes.TryGetValue(user.DeviceToken, out var queue))
        {
            _pushes[user.DeviceToken] = queue = new List<Dictionary<string, string>>();
        }
        var now = DateTimeOffset.UtcNow;
        queue.Add(new Dictionary<string, string>
        {
            ["Type"] = type,
            ["Data"] = data == null ? "" : JsonConvert.SerializeObject(data, Settings),
            ["TorrizoEnv"] = "",
            ["ServerTimestamp"] = now.ToUnixTimeMilliseconds().ToString(),
            ["ExpirationTimeStamp"] = now.AddMinutes(10).ToUnixTimeMilliseconds().ToString()
        });
    }

    public List<Dictionary<string, string>> TakePushes(string token)
    {
        var queue = _pushes.GetValueOrDefault(token) ?? new List<Dictionary<string, string>>();
        _pushes.Remove(token);
        return queue;
    }

    /// <summary>
    /// Console commands of the operator: "delete +30…" deletes that user's account, "block +30…"
    /// and "unblock +30…" tell the user so, "promo +30… Title | Message" sends a promotion.
    /// </summary>
    public void RunCommand(string line)
    {
        var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        var user = words.Length >= 2 ? Users.FirstOrDefault(u => u.Identifier == words[1] && !u.Deleted) : null;
        var promo = words.Length == 3 ? words[2].Split('|', 2) : new string[0];
        if (user != null && words.Length == 2 && words[0] == "delete")
        {
            user.Deleted = true;
            Push(user, "DeletedClient");
        }
        else if (user != null && words.Length == 2 && (words[0] == "block" || words[0] == "unblock"))
        {
            Push(user, "BlockedClient", new { Blocked = words[0] == "block" });
        }
        else if (user != null && words[0] == "promo" && promo.Length == 2)
        {
            Push(user, "PromoMessage", new { Title = promo[0].Trim(), Message = promo[1].Trim() });
        }
        else
        {
            Console.WriteLine($"unknown: {line}");
            return;
        }
        Console.WriteLine($"{words[0]}: {user.Identifier}");
    }
}

partial class User
{
    public string Id { get; set; }
    public string Role { get; set; } = "Client";
    public string CountryCode { get; set; }
    public string PhoneNumber { get; set; }
    public string Password { get; set; }
    public string Identifier => CountryCode + PhoneNumber;
    public bool Deleted { get; set; }
    public UserProfileViewModel Profile { get; set; } = new UserProfileViewModel();
    public string DeviceToken { get; set; }
    [JsonIgnore] public string AccessToken { get; set; }
    [JsonIgnore] public string RefreshToken { get; set; }
}
