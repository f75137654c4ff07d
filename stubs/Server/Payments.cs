// Stand-in for the backend's payment methods (Stripe cards and PayPal, behind the billing
// stand-in) and for Stripe's token route, which Stripe.net reaches at the app's "StripeUrl": a card
// typed in the app becomes a one-use token here, the backend adds the token's card to the user,
// and every passenger may pay cash. Nothing is ever charged.
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Rensaria.Services.Abstractions.Models;

partial class Backend
{
    /// <summary>The key the app gets from GetPublishableApiKey and sends to /v1/tokens.</summary>
    const string PublishableKey = "pk_test_lornetix";
    /// <summary>Brands by number prefix, named as Stripe names them.</summary>
    static readonly (string Prefix, string Brand)[] Brands =
    {
        (@"^4", "Visa"), (@"^(5[1-5]|222[1-9]|22[3-9]|2[3-6]|27[01]|2720)", "MasterCard"), (@"^3[47]", "American Express"),
        (@"^(6011|64[4-9]|65)", "Discover"), (@"^(30[0-5]|36|38)", "Diners Club"), (@"^35(2[89]|[3-8])", "JCB")
    };
    /// <summary>Tokens Stripe issued and no one has used yet, with the card each stands for.</summary>
    readonly Dictionary<string, CardViewModel> _cardTokens = new Dictionary<string, CardViewModel>();

    static bool PassesLuhn(string number) =>
        number.Reverse().Select((c, i) => i % 2 == 0 ? c - '0' : (c - '0') * 2 % 10 + (c - '0') * 2 / 10).Sum() % 10 == 0;

    /// <summary>Stripe's error reply; Stripe.net throws it as a StripeException.</summary>
    static IResult CardError(string code, string param, string message) =>
        Results.Content(JsonConvert.SerializeObject(new { error = new { type = "card_error", code, param, message } }), "application/json", statusCode: 402);

    static List<PaymentMethodViewModel> PaymentMethods(User user) =>
        new[] { new PaymentMethodViewModel { Type = PaymentMethodViewModel.CashType } }
            .Concat(user.Cards.Select(c => new PaymentMethodViewModel { Type = PaymentMethodViewModel.CreditCardType, CardInfo = c }))
            .Concat(user.PayPal == null ? new PaymentMethodViewModel[0]
                : new[] { new PaymentMethodViewModel { Type = PaymentMethodViewModel.PayPalType, PayPalInfo = user.PayPal } })
            .ToList();

    public void MapPayments(WebApplication app)
    {
        app.MapPost("/v1/tokens", async (HttpRequest request) =>
        {
            if (request.Headers.Authorization.ToString() != "Bearer " + PublishableKey)
            {
                return Results.Content(JsonConvert.SerializeObject(new { error = new { type = "invalid_request_error", message = "Invalid API Key provided." } }),
                    "application/json", statusCode: 401);
            }
            var form = await request.ReadFormAsync();
            var number = form["card[number]"].ToString().Replace(" ", "");
            int.TryParse(form["card[exp_month]"], out var month);
            int.TryParse(form["card[exp_year]"], out var year);
            var brand = Brands.FirstOrDefault(b => Regex.IsMatch(number, b.Prefix)).Brand;
            if (!Regex.IsMatch(number, @"^\d{12,19}$") || !PassesLuhn(number) || brand == null)
            {
                return CardError("incorrect_number", "number", "Your card number is incorrect.");
            }
            if (month < 1 || month > 12)
            {
                return CardError("invalid_expiry_month", "exp_month", "Your card's expiration month is invalid.");
            }
            if (new DateTime(year < 100 ? 2000 + year : Math.Clamp(year, 1, 9998), month, 1).AddMonths(1) <= DateTime.Now)
            {
                return CardError("invalid_expiry_year", "exp_year", "Your card's expiration year is invalid.");
            }
            if (!Regex.IsMatch(form["card[cvc]"].ToString(), @"^\d{3,4}$"))
            {
                return CardError("invalid_cvc", "cvc", "Your card's security code is invalid.");
            }
            // Funding is always "unknown" in this stub, unlike Stripe, which reports each card's
            // funding as credit, debit, prepaid or unknown.
            var card = new CardViewModel
            {
                Id = "card_" + Guid.NewGuid().ToString("N").Substring(0, 24), Brand = brand.Replace(" ", ""), Funding = "unknown",
                Last4 = number.Substring(number.Length - 4)
            };
            var token = "tok_" + Guid.NewGuid().ToString("N").Substring(0, 24);
            _cardTokens[token] = card;
            return Json(new
            {
                id = token, @object = "token", type = "card", used = false, livemode = false,
                created = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), client_ip = request.HttpContext.Connection.RemoteIpAddress?.ToString(),
                card = new
                {
                    id = card.Id, @object = "card", brand, last4 = card.Last4, exp_month = month, exp_year = year, funding = card.Funding,
                    name = form["card[name]"].ToString(), cvc_check = "unchecked"
                }
            });
        });

        var payments = Authorized(app, "/api/StripePayment");
        payments.MapGet("GetPublishableApiKey", () => Json(PublishableKey));
        payments.MapGet("GetCards", (HttpContext context) => Json(Caller(context).Cards));
        payments.MapGet("GetCard", (HttpContext context, string cardId) =>
        {
            var card = Caller(context).Cards.FirstOrDefault(c => c.Id == cardId);
            return card == null ? BadRequest("No such card.") : Json(card);
        });
        payments.MapGet("GetPaymentMethods", (HttpContext context) => Json(PaymentMethods(Caller(context))));
        payments.MapPost("AddCard", async (HttpContext context) =>
        {
            var user = Caller(context);
            var token = (await Read<CardTokenModel>(context.Request))?.CardToken ?? "";
            if (!_cardTokens.Remove(token, out var card))
            {
                return Business("INVALID_TOKEN", "The card token is unknown or already used.");
            }
            card.IsDefault = user.Cards.Count == 0;
            user.Cards.Add(card);
            return Json(card);
        });
        payments.MapPost("DeleteCard", (HttpContext context, string cardId) =>
        {
            var cards = Caller(context).Cards;
            var card = cards.FirstOrDefault(c => c.Id == cardId);
            if (card == null)
            {
                return BadRequest("No such card.");
            }
            cards.Remove(card);
            if (card.IsDefault && cards.Count > 0)
            {
                cards[0].IsDefault = true;
            }
            return Results.Ok();
        });
        payments.MapPost("UpdateDefaultCard", async (HttpContext context) =>
        {
            var cards = Caller(context).Cards;
            var cardId = (await Read<Rensaria.Services.Internals.StripeUpdateDefaultCardBindingModel>(context.Request))?.cardId;
            if (cards.All(c => c.Id != cardId))
            {
                return BadRequest("No such card.");
            }
            cards.ForEach(c => c.IsDefault = c.Id == cardId);
            return Results.Ok();
        });
        payments.MapPost("SetPayPalRefreshToken", (HttpContext context, string authorizationCode) =>
        {
            var user = Caller(context);
            if (string.IsNullOrEmpty(authorizationCode))
            {
                return BadRequest("The PayPal authorization code is missing.");
            }
            user.PayPal = new PayPalInfoViewModel { Account = user.Profile.Email ?? user.Identifier };
            return Json(user.PayPal);
        });
        payments.MapGet("GetPaypalUserInfo", (HttpContext context) =>
            Caller(context).PayPal is PayPalInfoViewModel payPal ? Json(payPal) : BadRequest("No PayPal account is linked."));
        payments.MapPost("DeletePaypal", (HttpContext context) =>
        {
            Caller(context).PayPal = null;
            return Results.Ok();
        });
    }
}

partial class User
{
    public List<CardViewModel> Cards { get; set; } = new List<CardViewModel>();
    /// <summary>The linked PayPal account; null when none is linked.</summary>
    public PayPalInfoViewModel PayPal { get; set; }
}

/// <summary>The body of AddCard.</summary>
class CardTokenModel
{
    public string CardToken { get; set; }
}
