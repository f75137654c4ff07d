// The example of Rensaria.Services: signs in through IAuthenticationService with the phone number
// and password on its command line, then runs the calls of the library's interfaces typed on
// standard input, one a line: the interface's method and its arguments as a JSON array (a file
// as its path), e.g.
//     IDriverService.UpdateAvailability [{"Available": true, "Position": {"Lat": 37.9755, "Lng": 23.7348}}]
//     IClientService.GetTorrizoBookingStatus [1005]
// and prints each result as JSON ("ok" for a call that returns nothing), or the exception the
// library threw. Usage:
//     RensariaServices.Example <phone, e.g. +306910000001> <password> [--server <backend URL>]
// The backend's URL comes from --server or else the RENSARIA_SERVER_URL environment variable.
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Rensaria.Services;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Exceptions;

var server = args.SkipWhile(a => a != "--server").Skip(1).FirstOrDefault() ?? Environment.GetEnvironmentVariable("RENSARIA_SERVER_URL");
var credentials = args.Where((a, i) => a != "--server" && (i == 0 || args[i - 1] != "--server")).ToArray();
if (credentials.Length != 2 || string.IsNullOrEmpty(server))
{
    Console.Error.WriteLine("usage: RensariaServices.Example <phone> <password> [--server <url>] (or RENSARIA_SERVER_URL)");
    return 2;
}

var serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new StringEnumConverter() } });
var api = new ApiServices(new MemorySettings()) { ServerUrl = server.TrimEnd('/') + "/" };
var interfaces = typeof(ApiServices).GetInterfaces().ToDictionary(i => i.Name);

try
{
    await ((IAuthenticationService)api).Login(credentials[0], credentials[1]);
}
catch (Exception exception)
{
    Console.WriteLine(Describe(exception));
    return 1;
}
Console.WriteLine($"signed in as {api.UserId}");

string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim().Length > 0 && !line.TrimStart().StartsWith('#'))
    {
        Console.WriteLine(await RunAsync(line.Trim()));
    }
}
return 0;

// Finds the interface's method by name and argument count, converts the arguments to its
// parameter types (omitted optional ones take their defaults) and calls it on ApiServices.
async Task<string> RunAsync(string call)
{
    var space = call.IndexOf(' ');
    var name = (space < 0 ? call : call[..space]).Split('.');
    try
    {
        var arguments = space < 0 ? new JArray() : JArray.Parse(call[(space + 1)..]);
        var method = name.Length != 2 || !interfaces.TryGetValue(name[0], out var type)
            ? null
            : type.GetMethods().FirstOrDefault(m => m.Name == name[1] && arguments.Count <= m.GetParameters().Length
                && arguments.Count >= m.GetParameters().Count(p => !p.IsOptional));
        if (method == null)
        {
            return $"no method {call[..(space < 0 ? call.Length : space)]} taking {arguments.Count} arguments";
        }
        var values = method.GetParameters()
            .Select((p, i) => i >= arguments.Count ? p.DefaultValue
                : p.ParameterType == typeof(FileInfo) ? new FileInfo((string)arguments[i]) : arguments[i].ToObject(p.ParameterType, serializer))
            .ToArray();
        var result = method.Invoke(api, values);
        if (result is Task task)
        {
            await task;
            result = method.ReturnType.IsGenericType ? method.ReturnType.GetProperty("Result").GetValue(task) : null;
        }
        return method.ReturnType == typeof(void) || method.ReturnType == typeof(Task)
            ? "ok"
            : JsonConvert.SerializeObject(result, new StringEnumConverter());
    }
    catch (Exception exception)
    {
        return Describe(exception is TargetInvocationException { InnerException: not null } ? exception.InnerException : exception);
    }
}

static string Describe(Exception exception) => exception switch
{
    BusinessException business => $"BusinessException {business.StatusCode}: {business.Message}",
    ClientException client => $"ClientException {client.Error}: {client.Message}",
    _ => $"{exception.GetType().Name}: {exception.Message}"
};

/// <summary>The settings the library keeps (token, user, environment), in memory for one run; the tests use them too.</summary>
public class MemorySettings : ISettingsService
{
    readonly Dictionary<string, object> _values = new Dictionary<string, object>();

    public string Environment => GetValueOrDefault("Environment", string.Empty);
    public bool IsDevEnv => false;
    public bool IsDevOrTestEnv => false;

    bool Set(string key, object value)
    {
        _values[key] = value;
        return true;
    }

    T Get<T>(string key, T defaultValue) => _values.TryGetValue(key, out var value) ? (T)value : defaultValue;

    public bool AddOrUpdateValue(string key, bool value) => Set(key, value);
    public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue);
    public bool AddOrUpdateValue(string key, string value) => Set(key, value);
    public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue);
    public bool AddOrUpdateValue(string key, int value) => Set(key, value);
    public int GetValueOrDefault(string key, int defaultValue) => Get(key, defaultValue);
    public bool AddOrUpdateValue(string key, long value) => Set(key, value);
    public long GetValueOrDefault(string key, long defaultValue) => Get(key, defaultValue);
    public void Clear() => _values.Clear();
}
