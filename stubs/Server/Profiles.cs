// Stand-in for the backend's profile routes: the passenger edits the profile (an e-mail another
// account holds is refused with 409 ERRMSG_EMAIL_IN_USE), uploads a photo, which is stored in the
// avatars folder beside the data and served back at the URL the upload answers, and changes the
// password.
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Internals;

partial class Backend
{
    /// <summary>The pictures an avatar may be, by extension, with their content types.</summary>
    static readonly Dictionary<string, string> PictureTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        [".png"] = "image/png", [".jpg"] = "image/jpeg", [".jpeg"] = "image/jpeg", [".gif"] = "image/gif"
    };

    /// <summary>400 as the token endpoint words it, which UpdateProfile reads.</summary>
    static IResult InvalidRequest(string description) =>
        Results.Json(new { error = "invalid_request", error_description = description }, statusCode: 400);

    public void MapProfiles(WebApplication app)
    {
        var avatars = Path.GetFullPath(Path.Combine(DataFolder, "avatars"));
        var account = Authorized(app, "/api/Account");
        account.MapPut("UpdateProfile", async (HttpContext context) =>
        {
            var user = Caller(context);
            var model = await Read<UpdateProfileViewModel>(context.Request);
            if (string.IsNullOrWhiteSpace(model.FirstName) || string.IsNullOrWhiteSpace(model.Surname) || string.IsNullOrWhiteSpace(model.Email))
            {
                return InvalidRequest("The first name, surname and e-mail are required.");
            }
            if (Users.Any(u => u != user && !u.Deleted && string.Equals(u.Profile.Email, model.Email.Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                return Results.Content("ERRMSG_EMAIL_IN_USE", "text/plain", statusCode: 409);
            }
            var profile = user.Profile;
            profile.FirstName = model.FirstName.Trim();
            profile.LastName = model.Surname.Trim();
            profile.Email = model.Email.Trim();
            profile.Address = model.Address;
            profile.DateOfBirth = model.DateOfBirth;
            profile.Gender = (int)model.Gender;
            return Results.Ok();
        });
        account.MapPost("UploadAvatar", async (HttpContext context) =>
        {
            var user = Caller(context);
            var file = context.Request.HasFormContentType ? (await context.Request.ReadFormAsync()).Files.FirstOrDefault() : null;
            var extension = Path.GetExtension(file?.FileName ?? "");
            if (file == null || file.Length == 0 || !PictureTypes.ContainsKey(extension))
            {
                return BadRequest("A PNG, JPEG or GIF picture is required.");
            }
            var name = user.Id + "-" + Guid.NewGuid().ToString("N") + extension.ToLowerInvariant();
            Directory.CreateDirectory(avatars);
            using (var stream = File.Create(Path.Combine(avatars, name)))
            {
                await file.CopyToAsync(stream);
            }
            user.Profile.PhotoUrl = $"{context.Request.Scheme}://{context.Request.Host}/avatars/{name}";
            return Json(user.Profile.PhotoUrl);
        });
        account.MapPost("ChangePassword", async (HttpContext context) =>
        {
            var user = Caller(context);
            var model = await Read<ChangePasswordBindingModel>(context.Request);
            if (model.OldPassword != user.Password)
            {
                return BadRequest("Incorrect password.");
            }
            if ((model.NewPassword ?? "").Length < 6 || model.NewPassword != model.ConfirmPassword)
            {
                return BadRequest("The new password must have 6 characters or more and match its confirmation.");
            }
            user.Password = model.NewPassword;
            return Results.Ok();
        });

        // The stored pictures, for anyone who has the URL.
        app.MapGet("/avatars/{name}", (string name) =>
        {
            var file = Path.Combine(avatars, Path.GetFileName(name));
            return File.Exists(file) && PictureTypes.TryGetValue(Path.GetExtension(file), out var type)
                ? Results.File(file, type) : Results.NotFound();
        });
    }
}
