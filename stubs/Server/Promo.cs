// Stand-in for the backend's promo codes: the codes on offer come from data/promocodes.json; a
// passenger checks a code and redeems it, which makes it the passenger's current code with its
// usages counted from zero.
using Rensaria.Services.Models;

partial class Backend
{
    /// <summary>A code that is on offer: active and not expired.</summary>
    static bool Usable(ClientPromoCodeViewModel promo) => promo != null && promo.Active && !(promo.Expiration < DateTime.UtcNow);

    public void MapPromo(WebApplication app)
    {
        ClientPromoCodeViewModel Promo(string code) => Load<List<ClientPromoCodeViewModel>>("promocodes.json")
            .FirstOrDefault(p => string.Equals(p.Code, code?.Trim(), StringComparison.OrdinalIgnoreCase));

        var client = Authorized(app, "/api/Client");
        client.MapGet("GetClientPromoCode", (HttpContext context) => Json(Caller(context).PromoCode));
        client.MapGet("IsValidPromoCode", (string code) => Json(Usable(Promo(code))));
        client.MapPost("RedeemPromoCode", (HttpContext context, string code) =>
        {
            var user = Caller(context);
            var promo = Promo(code);
            if (!Usable(promo))
            {
                return Business("INVALID_PROMO_CODE", "The promo code is not valid.");
            }
            if (user.PromoCode?.Code == promo.Code)
            {
                return Business("PROMO_CODE_REDEEMED", "You have already redeemed this promo code.");
            }
            promo.CurrentNumberOfUsages = 0;
            promo.RedeemedDate = DateTime.UtcNow;
            user.PromoCode = promo;
            return Results.Ok();
        });
    }
}

partial class User
{
    /// <summary>The code the passenger redeemed last; null when none.</summary>
    public ClientPromoCodeViewModel PromoCode { get; set; }
}
