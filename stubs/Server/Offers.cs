// Stand-in for the backend's food offers (data/offers.json): the offers valid on the day and within
// delivery reach of a position, their items, the passenger's orders (upcoming until delivered or
// cancelled, then past), the delivery cost from the offer's base to the drop-off at a rate per
// kilometre, and new orders. Cash is accepted; a card is charged through the billing stand-in,
// which answers unpaid (PaymentCaptureFailed) until a test's own call to
// /billing/offer-orders/{id}/paid. The offers' pictures are blank placeholders (data/offerimages).
using System.Globalization;
using Rensaria.Services.Abstractions.Models;

partial class Backend
{
    public void MapOffers(WebApplication app)
    {
        var data = Load<OfferData>("offers.json");
        var host = (app.Configuration["urls"] ?? "http://localhost:5000").Split(';')[0].TrimEnd('/');
        foreach (var entry in data.Offers)
        {
            entry.Offer.Image = $"{host}/offerimages/{entry.Offer.Image}";
            entry.Items.ForEach(item => item.Image = $"{host}/offerimages/{item.Image}");
        }
        foreach (var seed in data.Orders)
        {
            // An order whose offer is gone (or has none) keeps no offer.
            seed.Order.Offer = data.Offers.FirstOrDefault(o => o.Offer.Id == seed.Order.Offer?.Id)?.Offer;
            Users.First(u => u.Id == seed.UserId).OfferOrders.Add(seed.Order);
        }

        app.MapGet("/offerimages/{name}", (string name) =>
        {
            var file = Path.Combine(DataFolder, "offerimages", Path.GetFileName(name));
            return File.Exists(file) ? Results.File(file, "image/png") : Results.NotFound();
        });

        var offers = Authorized(app, "/api/Offer");
        offers.MapGet("GetAllValidOffers", (HttpRequest request) =>
        {
            if (!double.TryParse(request.Query["LatLng.Lat"], CultureInfo.InvariantCulture, out var lat)
                || !double.TryParse(request.Query["LatLng.Lng"], CultureInfo.InvariantCulture, out var lng))
            {
                return BadRequest("A position is required.");
            }
            string category = request.Query["CategoryName"];
            return Json(data.Offers
                .Where(o => o.Delivers(new LatLng { Lat = lat, Lng = lng }))
                .Where(o => string.IsNullOrEmpty(category) || o.Offer.OfferCategory?.Display == category)
                .Select(o => o.Offer));
        });
        offers.MapGet("GetOfferItemsOfOffer", (long offerId) =>
        {
            var entry = data.Offers.FirstOrDefault(o => o.Offer.Id == offerId);
            return entry == null ? BadRequest("No such offer.") : Json(entry.Items);
        });
        offers.MapGet("GetUpcomingOrders", (HttpContext context) =>
            Json(Caller(context).OfferOrders.Where(o => o.OrderStatus < OfferOrderStatus.Done).OrderByDescending(o => o.DateOfOrder)));
        offers.MapGet("GetPastOrders", (HttpContext context) =>
            Json(Caller(context).OfferOrders.Where(o => o.OrderStatus >= OfferOrderStatus.Done).OrderByDescending(o => o.DateOfOrder)));
        offers.MapPost("CalculateDeliveryCost", async (HttpRequest request) =>
        {
            var model = await Read<OfferOrderBindingModel>(request);
            var problem = CheckOrder(data, model, out var entry);
            return problem != null ? BadRequest(problem) : Json(DeliveryCost(data, entry, model));
        });
        offers.MapPost("CreateOfferOrderFromClientApp", async (HttpContext context) =>
        {
            var model = await Read<OfferOrderBindingModel>(context.Request);
            var problem = CheckOrder(data, model, out var entry)
                ?? (model.PaymentInfo == PaymentMethodExtended.Cash ? null
                    : model.PaymentInfo != PaymentMethodExtended.CreditCard ? "Food orders are paid in cash or by card."
                    : string.IsNullOrEmpty(model.StripeCardId) ? "A card is required." : null);
            if (problem != null)
            {
                return BadRequest(problem);
            }

            var orderPrice = model.OfferOrderDetails.Sum(d => entry.Items.First(i => i.Id == d.Id).Price * d.Quantity);
            var deliveryPrice = DeliveryCost(data, entry, model);
            var id = Users.SelectMany(u => u.OfferOrders).Select(o => o.Id).DefaultIfEmpty().Max() + 1;
            var order = new OfferOrderViewModel
            {
                Id = id, Code = $"AF{id:D4}", Offer = entry.Offer, DatePurchased = DateTime.UtcNow, DateOfOrder = model.DateOfOrder,
                Address = model.Address, PaymentMethod = model.PaymentInfo.ToString(), OfferOrderDetails = model.OfferOrderDetails,
                OrderPrice = orderPrice, DeliveryPrice = deliveryPrice, Price = orderPrice + deliveryPrice, StripeCardId = model.StripeCardId,
                // The billing stand-in leaves card charges unpaid.
                OrderStatus = model.PaymentInfo == PaymentMethodExtended.Cash ? OfferOrderStatus.Pending : OfferOrderStatus.PaymentCaptureFailed
            };
            Caller(context).OfferOrders.Add(order);
            return Json(order);
        });

        // The billing stand-in's side door for tests: the card charge of the order is paid.
        app.MapPost("/billing/offer-orders/{id}/paid", (long id) =>
        {
            var order = Users.SelectMany(u => u.OfferOrders).FirstOrDefault(o => o.Id == id && o.OrderStatus == OfferOrderStatus.PaymentCaptureFailed);
            if (order == null)
            {
                return Results.NotFound();
            }
            order.OrderStatus = OfferOrderStatus.Pending;
            return Json(order);
        });
    }

    /// <summary>What is wrong with the order, or null: the offer, its reach and the items.</summary>
    static string CheckOrder(OfferData data, OfferOrderBindingModel model, out OfferEntry entry)
    {
        entry = data.Offers.FirstOrDefault(o => o.Offer.Id == model.OfferId);
        if (entry == null)
        {
            return "No such offer.";
        }
        if (model.DropoffLocation?.Geography == null)
        {
            return "The delivery location is required.";
        }
        if (!entry.Delivers(model.DropoffLocation.Geography))
        {
            return "The offer is not available at this location.";
        }
        var items = entry.Items;
        if (model.OfferOrderDetails == null || model.OfferOrderDetails.Count == 0
            || model.OfferOrderDetails.Any(d => d.Quantity <= 0 || items.All(i => i.Id != d.Id)))
        {
            return "No items chosen.";
        }
        return null;
    }

    static decimal DeliveryCost(OfferData data, OfferEntry entry, OfferOrderBindingModel model)
    {
        var to = model.DropoffLocation.Geography;
        return Math.Round((decimal)Distance(entry.Base.Lat, entry.Base.Lng, to.Lat, to.Lng) / 1000 * data.DeliveryRatePerKm, 2);
    }
}

partial class User
{
    public List<OfferOrderViewModel> OfferOrders { get; set; } = new List<OfferOrderViewModel>();
}

/// <summary>data/offers.json: the delivery rate, the offers and the orders already placed.</summary>
class OfferData
{
    /// <summary>Euros per kilometre from the offer's base to the drop-off.</summary>
    public decimal DeliveryRatePerKm { get; set; }
    public List<OfferEntry> Offers { get; set; }
    public List<SeedOrder> Orders { get; set; }
}

/// <summary>An offer with its items, the days it runs and how far from its base it delivers.</summary>
class OfferEntry
{
    public OfferViewModel Offer { get; set; }
    public DateTime ValidFrom { get; set; }
    public DateTime ValidTo { get; set; }
    public LatLng Base { get; set; }
    /// <summary>Metres.</summary>
    public double Radius { get; set; }
    public List<OfferItemViewModel> Items { get; set; }

    public bool Delivers(LatLng to) =>
        ValidFrom <= DateTime.UtcNow && DateTime.UtcNow <= ValidTo && Backend.Distance(Base.Lat, Base.Lng, to.Lat, to.Lng) <= Radius;
}

class SeedOrder
{
    public string UserId { get; set; }
    public OfferOrderViewModel Order { get; set; }
}
