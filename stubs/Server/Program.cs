// Stand-in for the LorneTix backend and the services the app reaches over HTTP (asset host,
// booking API, Google Maps, Stripe, push delivery): a small ASP.NET Core minimal API on loopback,
// state in memory, seed data under data/. Settings: --urls (address and port), --data (folder),
// --search-seconds (how long a ride request waits for a driver). Lines typed on its console are
// commands (Backend.RunRideCommand, Backend.RunCommand); SMS codes are written there.

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();

var dataFolder = app.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data");
var backend = new Backend(dataFolder);

app.Use(async (context, next) =>
{
    await backend.Gate.WaitAsync();
    try { await next(); } finally { backend.Gate.Release(); }
});

// Car-class images, one placeholder per class, served at every scale the app asks for.
app.MapGet("/passengerappassets/{name}", (string name) =>
{
    var match = System.Text.RegularExpressions.Regex.Match(name, @"^([a-z_]+)@[0-9.]+x\.png$");
    var file = Path.Combine(dataFolder, "assets", match.Groups[1].Value + ".png");
    return match.Success && File.Exists(file) ? Results.File(file, "image/png") : Results.NotFound();
});

// The phone stand-in's push channel: the messages queued for a device token, oldest first.
app.MapGet("/push/{token}", (string token) => Backend.Json(backend.TakePushes(token)));

backend.MapAccounts(app);
backend.MapClients(app);
backend.MapPayments(app);
backend.MapMaps(app);
backend.MapRides(app);
backend.MapDispatch(app);
backend.MapShifts(app);
backend.MapDriverHistory(app);
backend.MapCodes(app);
backend.MapProfiles(app);
backend.MapPromo(app);
backend.MapOffers(app);

_ = Task.Run(async () =>
{
    string line;
    while ((line = Console.ReadLine()) != null)
    {
        await backend.Gate.WaitAsync();
        try { if (!backend.RunRideCommand(line)) backend.RunCommand(line); } finally { backend.Gate.Release(); }
    }
});

app.Run();
