// Stand-in for the backend's payment methods (Stripe cards and PayPal, behind the billing
// stand-in): every passenger may pay cash.
using Rensaria.Services.Abstractions.Models;

partial class Backend
{
    public void MapPayments(WebApplication app)
    {
        var payments = Authorized(app, "/api/StripePayment");
        payments.MapGet("GetPaymentMethods", () => Json(new[] { new PaymentMethodViewModel { Type = "Cash" } }));
    }
}
