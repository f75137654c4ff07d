/*
 * Order states use spaced numbers from 100 to 400, with payment failures at 1000 and 1100.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public enum OfferOrderStatus
    {
        Pending = 100,

        Forwarded = 200,

        Dispatched = 250,

        Done = 300,

        Canceled = 400,

        PaymentCaptureFailed = 1000,

        PaymentRefundFailed = 1100,
    }
}
