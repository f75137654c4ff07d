// Stand-in for the backend's sign-up and sign-in: the token endpoint (password and refresh
// grants), registration, SMS verification codes (a plain SMS stand-in: the code is written to the
// console, random per request, with the verification service's NEXMO_* errors), password reset,
// the user profile and the app configuration (data/configuration.json).
using Rensaria.Services.Internals;

partial class Backend
{
    /// <summary>How long a number waits before it may be sent a new code (setting code-delay, seconds).</summary>
    public TimeSpan CodeDelay { get; set; } = TimeSpan.FromMinutes(2);
    const int MaxWrongCodes = 3;
    readonly List<CodeRequest> _codeRequests = new List<CodeRequest>();

    /// <summary>Sends a new code to the number, or answers NEXMO_10 while its last one is recent.</summary>
    IResult SendCode(string identifier, VerifyRequestReason reason, Func<CodeRequest, IResult> reply)
    {
        if (_codeRequests.Any(r => r.Identifier == identifier && !r.Closed && DateTime.UtcNow - r.Sent < CodeDelay))
        {
            return Business("NEXMO_10", "Concurrent verifications to the same number are not allowed");
        }
        _codeRequests.Where(r => r.Identifier == identifier).ToList().ForEach(r => r.Closed = true);
        var request = new CodeRequest
        {
            Id = Guid.NewGuid().ToString("N"), Identifier = identifier, Reason = reason, Sent = DateTime.UtcNow,
            Code = Random.Next(1000000).ToString("D6")
        };
        _codeRequests.Add(request);
        Console.WriteLine($"SMS to {identifier}: your code is {request.Code}");
        return reply(request);
    }

    /// <summary>The verified request that the id and code name, for the given number.</summary>
    CodeRequest Verified(string id, string code, string identifier) =>
        _codeRequests.FirstOrDefault(r => r.Id == id && r.Code == code && r.Verified && !r.Closed && r.Identifier == identifier);

    public void MapAccounts(WebApplication app)
    {
        if (int.TryParse(app.Configuration["code-delay"], out var seconds))
        {
            CodeDelay = TimeSpan.FromSeconds(seconds);
        }

        app.MapPost("/TOKEN", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var user = form["grant_type"] == "refresh_token"
                ? Users.FirstOrDefault(u => u.RefreshToken != null && u.RefreshToken == form["refresh_token"] && !u.Deleted)
                : Users.FirstOrDefault(u => u.Identifier == form["username"] && u.Password == form["password"] && !u.Deleted);
            return user == null
                ? Results.Json(new { error = "invalid_grant", error_description = "The user name or password is incorrect." }, statusCode: 400)
                : Json(IssueTokens(user));
        });

        var account = app.MapGroup("/api/Account");
        account.MapPost("ClientRegistrationBegin", async (HttpRequest request) =>
        {
            var model = await Read<ClientRegistrationBindingModel>(request);
            if (string.IsNullOrEmpty(model.CountryCode) || string.IsNullOrEmpty(model.PhoneNumber))
            {
                return BadRequest("The phone number is required.");
            }
            return Find(model.CountryCode, model.PhoneNumber) != null
                ? Results.NoContent()
                : SendCode(model.CountryCode + model.PhoneNumber, VerifyRequestReason.Registration, r => Json(r.Id));
        });
        account.MapPost("VerifyRequest", async (HttpRequest request) =>
        {
            var model = await Read<VerifyRequestBindingModel>(request);
            var known = Find(model.CountryCode, model.PhoneNumber) != null;
            if (known != (model.Reason == VerifyRequestReason.ForgotPassword))
            {
                return BadRequest(known ? "The phone number is already registered." : "No account has this phone number.");
            }
            return SendCode(model.CountryCode + model.PhoneNumber, model.Reason, r => Json(new VerifyRequestViewModel { RequestId = r.Id }));
        });
        account.MapPost("VerifyCheck", async (HttpRequest request) =>
        {
            var model = await Read<VerifyCheckBindingModel>(request);
            var codeRequest = _codeRequests.FirstOrDefault(r => r.Id == model.RequestId && !r.Closed && r.Reason == model.Reason);
            if (codeRequest == null)
            {
                return NoCodeRequest();
            }
            return WrongCode(codeRequest, model.Code) is { } wrong ? Business(wrong.Code, wrong.Message) : Results.Ok();
        });
        account.MapPost("ClientRegistrationEnd", async (HttpRequest request) =>
        {
            var model = await Read<ClientRegistrationBindingModel>(request);
            var codeRequest = Verified(model.ConfirmationRequestId, model.ConfirmationCode, model.CountryCode + model.PhoneNumber);
            if (codeRequest == null || Find(model.CountryCode, model.PhoneNumber) != null)
            {
                return BadRequest("The phone number has not been verified.");
            }
            if (string.IsNullOrEmpty(model.Password) || model.Password != model.ConfirmPassword)
            {
                return BadRequest("The password and its confirmation do not match.");
            }
            codeRequest.Closed = true;
            Users.Add(new User
            {
                Id = Guid.NewGuid().ToString(), CountryCode = model.CountryCode, PhoneNumber = model.PhoneNumber, Password = model.Password,
                Profile = new Rensaria.Services.Abstractions.Models.UserProfileViewModel
                {
                    FirstName = model.FirstName, LastName = model.LastName, Email = model.Email, PhoneNumberCountryCode = model.CountryCode,
                    PhoneNumber = model.PhoneNumber, PhoneNumberConfirmed = true,
                    Gender = model.Sex == "Male" ? 1 : model.Sex == "Female" ? 2 : 0
                }
            });
            return Results.Ok();
        });
        account.MapPost("SMSResetPassword", async (HttpRequest request) =>
        {
            var model = await Read<ResetPasswordBindingModel>(request);
            var user = Users.FirstOrDefault(u => u.Identifier == model.EmailOrPhoneNumber && !u.Deleted);
            var codeRequest = Verified(model.RequestId, model.Code, model.EmailOrPhoneNumber);
            if (user == null || codeRequest == null || codeRequest.Reason != VerifyRequestReason.ForgotPassword)
            {
                return BadRequest("The phone number has not been verified.");
            }
            if (string.IsNullOrEmpty(model.Password) || model.Password != model.ConfirmPassword)
            {
                return BadRequest("The password and its confirmation do not match.");
            }
            codeRequest.Closed = true;
            user.Password = model.Password;
            return Results.Ok();
        });
        Authorized(app, "/api/Account").MapGet("GetUserProfile", (HttpContext context) => Json(Caller(context).Profile));

        app.MapGet("/api/AdminDashboard/GetAppConfiguration", () => Json(Load<AppConfigurationModelUnAuthorized>("configuration.json")));
        Authorized(app, "/api/AdminDashboard").MapGet("GetAppConfigurationAuthorized",
            () => Json(Load<AppConfigurationModelAuthorized>("configuration.json")));
    }
}

class CodeRequest
{
    public string Id { get; set; }
    public string Identifier { get; set; }
    public string Code { get; set; }
    public VerifyRequestReason Reason { get; set; }
    public DateTime Sent { get; set; }
    public int WrongCodes { get; set; }
    public bool Verified { get; set; }
    public bool Closed { get; set; }
}
