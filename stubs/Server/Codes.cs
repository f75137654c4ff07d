// Stand-in for the backend's phone-number and code routes beside sign-up, and the rest of the
// client and helper routes no page of the app calls: a signed-in user's new phone number (a code
// to the new number, then the change) and the confirmation of the current one, codes sent again,
// the SMS password reset's code (checked through VerifyCheck, then SMSResetPassword), the
// registration code's check (ClientRegistrationConfirm), the passenger's last drop-off places,
// favourite address changes, messages logged from the apps (written to the console) and the
// notifications kept for each user. Codes go through the SMS stand-in of Accounts.cs.
using Newtonsoft.Json;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Internals;

partial class Backend
{
    /// <summary>How many of the passenger's last drop-off places GetLastDropoffLocations gives.</summary>
    const int LastDropoffCount = 5;
    /// <summary>The signed-in user each change or confirmation code was sent for, by request id.</summary>
    readonly Dictionary<string, User> _codeOwners = new Dictionary<string, User>();

    /// <summary>Sends a new code like the request's, to the same number for the same user; answers its id.</summary>
    IResult SendAgain(CodeRequest request) => SendCode(request.Identifier, request.Reason, r =>
    {
        if (_codeOwners.TryGetValue(request.Id, out var owner))
        {
            _codeOwners[r.Id] = owner;
        }
        return Json(r.Id);
    });

    /// <summary>The user's open change or confirmation request that the id names, for the given number.</summary>
    CodeRequest OwnRequest(User user, string id, string identifier) =>
        _codeRequests.FirstOrDefault(r => r.Id == id && !r.Closed && r.Identifier == identifier && _codeOwners.GetValueOrDefault(r.Id) == user);

    /// <summary>
    /// Checks a code: null when it is right (the request is then verified), else the NEXMO error;
    /// too many wrong codes close the request.
    /// </summary>
    static (string Code, string Message)? WrongCode(CodeRequest request, string code)
    {
        if (request.Code == code)
        {
            request.Verified = true;
            return null;
        }
        request.Closed = ++request.WrongCodes >= MaxWrongCodes;
        return request.Closed
            ? ("NEXMO_17", "The wrong code was provided too many times")
            : ("NEXMO_16", "The code provided does not match the expected value");
    }

    static IResult NoCodeRequest() => Business("NEXMO_6", "The verification request could not be found");

    /// <summary>Keeps the push for the user's GetPendingNotifications, stamped as the push is.</summary>
    public void Record(User user, string type, object data)
    {
        var now = DateTime.UtcNow;
        user.Notifications.Add(new PendingNotificationViewModel
        {
            Type = type, Data = data == null ? "" : JsonConvert.SerializeObject(data, Settings), TorrizoEnv = "", ServerTimestamp = now,
            ExpirationTimeStamp = now.AddMinutes(10)
        });
    }

    public void MapCodes(WebApplication app)
    {
        var account = Authorized(app, "/api/Account");
        account.MapPost("ChangePhoneNumberRequest", async (HttpContext context) =>
        {
            var model = await Read<ChangePhoneNumberBindingModel>(context.Request);
            var user = Caller(context);
            if (string.IsNullOrEmpty(model.CountryCode) || string.IsNullOrEmpty(model.PhoneNumber))
            {
                return BadRequest("The phone number is required.");
            }
            if (Find(model.CountryCode, model.PhoneNumber) != null)
            {
                return BadRequest("The phone number is already registered.");
            }
            return SendCode(model.CountryCode + model.PhoneNumber, VerifyRequestReason.Registration, r =>
            {
                _codeOwners[r.Id] = user;
                return Json(r.Id);
            });
        });
        account.MapPost("ChangePhoneNumber", async (HttpContext context) =>
        {
            var model = await Read<ChangePhoneNumberBindingModel>(context.Request);
            var user = Caller(context);
            var request = OwnRequest(user, model.RequestId, model.CountryCode + model.PhoneNumber);
            if (request == null)
            {
                return NoCodeRequest();
            }
            if (WrongCode(request, model.Code) is { } wrong)
            {
                return Business(wrong.Code, wrong.Message);
            }
            request.Closed = true;
            if (Find(model.CountryCode, model.PhoneNumber) != null)
            {
                return BadRequest("The phone number is already registered.");
            }
            (user.CountryCode, user.PhoneNumber) = (model.CountryCode, model.PhoneNumber);
            (user.Profile.PhoneNumberCountryCode, user.Profile.PhoneNumber) = (model.CountryCode, model.PhoneNumber);
            user.Profile.PhoneNumberConfirmed = true;
            return Results.Ok();
        });
        account.MapPost("ResendPhoneNumberConfirmation", (HttpContext context, string requestId) =>
        {
            var user = Caller(context);
            var earlier = _codeRequests.FirstOrDefault(r => r.Id == requestId && _codeOwners.GetValueOrDefault(r.Id) == user);
            if (earlier != null)
            {
                return SendAgain(earlier);
            }
            if (!string.IsNullOrEmpty(requestId))
            {
                return NoCodeRequest();
            }
            if (user.Profile.PhoneNumberConfirmed)
            {
                return BadRequest("The phone number is already confirmed.");
            }
            return SendCode(user.Identifier, VerifyRequestReason.Registration, r =>
            {
                _codeOwners[r.Id] = user;
                return Json(r.Id);
            });
        });
        account.MapPost("ConfirmPhoneNumber", async (HttpContext context) =>
        {
            var model = await Read<ConfirmPhoneNumberBindingModel>(context.Request);
            var user = Caller(context);
            var request = model.UserId == user.Id ? OwnRequest(user, model.RequestId, user.Identifier) : null;
            if (request == null)
            {
                return NoCodeRequest();
            }
            if (WrongCode(request, model.Code) is { } wrong)
            {
                return Business(wrong.Code, wrong.Message);
            }
            request.Closed = true;
            user.Profile.PhoneNumberConfirmed = true;
            return Results.Ok();
        });

        var anonymous = app.MapGroup("/api/Account");
        anonymous.MapPost("SMSForgotPassword", async (HttpRequest httpRequest) =>
        {
            var model = await Read<ResetPasswordBindingModel>(httpRequest);
            var user = Users.FirstOrDefault(u => !u.Deleted && (u.Identifier == model.EmailOrPhoneNumber
                || (!string.IsNullOrEmpty(model.EmailOrPhoneNumber) && u.Profile.Email == model.EmailOrPhoneNumber)));
            return user == null
                ? BadRequest("No account has this phone number or email.")
                : SendCode(user.Identifier, VerifyRequestReason.ForgotPassword, r => Json(r.Id));
        });
        anonymous.MapPost("SmsResendForgotPasswordCode", async (HttpRequest httpRequest) =>
        {
            var model = await Read<SmsResendForgotPasswordCodeBindingModel>(httpRequest);
            var request = _codeRequests.FirstOrDefault(r => r.Id == model.RequestId && r.Identifier == model.PhoneNumberWithCountryCode
                && r.Reason == VerifyRequestReason.ForgotPassword);
            return request == null ? NoCodeRequest() : SendAgain(request);
        });
        anonymous.MapPost("ClientRegistrationConfirm", async (HttpRequest httpRequest) =>
        {
            var model = await Read<ClientRegistrationBindingModel>(httpRequest);
            var request = _codeRequests.FirstOrDefault(r => r.Id == model.ConfirmationRequestId && !r.Closed && !_codeOwners.ContainsKey(r.Id)
                && r.Reason == VerifyRequestReason.Registration && r.Identifier == model.CountryCode + model.PhoneNumber);
            if (request == null)
            {
                return BadRequest("The verification request could not be found.");
            }
            return WrongCode(request, model.ConfirmationCode) is { } wrong
                ? Results.Content(JsonConvert.SerializeObject(wrong.Message), "application/json", statusCode: 402)
                : Results.Ok();
        });

        var client = Authorized(app, "/api/Client");
        client.MapGet("GetLastDropoffLocations", (HttpContext context) =>
        {
            var passenger = Caller(context);
            return Json(Rides.Where(r => r.Passenger == passenger && r.DroppedOff != null).OrderByDescending(r => r.DroppedOff)
                .Select(r => r.Dropoff).DistinctBy(d => (d.Address, d.Geography.Lat, d.Geography.Lng)).Take(LastDropoffCount));
        });
        client.MapPost("UpdateFavoriteAddress", async (HttpContext context) =>
        {
            var model = await Read<FavoriteAddressViewModel>(context.Request);
            var favourites = Caller(context).Favourites;
            var index = favourites.FindIndex(f => f.Id == model.Id);
            if (index < 0)
            {
                return BadRequest("No such favourite address.");
            }
            if (model.LatLng == null)
            {
                return BadRequest("The favourite address needs a position.");
            }
            favourites[index] = model;
            return Results.Ok();
        });

        Authorized(app, "/api/Helper").MapPost("LogExternal", async (HttpContext context) =>
        {
            var model = await Read<LogExternalMessage>(context.Request);
            if (string.IsNullOrWhiteSpace(model.Message))
            {
                return BadRequest("The message is empty.");
            }
            Console.WriteLine($"log from {Caller(context).Identifier}: {model.Message}");
            return Results.Ok();
        });
        Authorized(app, "/api/Messaging").MapGet("GetPendingNotifications", (HttpContext context, DateTime afterUtc) =>
        {
            var now = DateTime.UtcNow;
            return Json(Caller(context).Notifications.Where(n => n.ServerTimestamp > afterUtc.ToUniversalTime() && n.ExpirationTimeStamp > now));
        });
    }
}

partial class User
{
    /// <summary>The pushes sent to this user, as GetPendingNotifications gives them.</summary>
    [JsonIgnore] public List<PendingNotificationViewModel> Notifications { get; } = new List<PendingNotificationViewModel>();
}

/// <summary>The body of LogExternal.</summary>
class LogExternalMessage
{
    public string Message { get; set; }
}
