/*
 * Booking states are laid out by range. Every cancellation is negative, Created is 0, in-progress
 * states run from 10 to 80 and finished states start at 1000, so a sign or threshold test
 * separates the groups. The values are fixed numbers, so renumbering changes any value that is
 * stored or sent.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public enum TorrizoBookingStatus
    {
        CancelledBySystemUnpaid = -1010,

        CancelledBySystemSearchExceeded = -1000,

        CancelledByDriverNoClientWithFeeFailure = -90,

        CancelledByDriverNoClientWithFee = -80,

        CancelledByClientWithFee = -70,

        CancelledByClientWithFeeFailure = -60,

        CancelledByClientWithFeeSuccess = -50,

        CancelledByClient = -40,

        CancelledByDriverNoClient = -30,

        CancelledByDriver = -20,

        CancelledByDispatch = -10,

        Created = 0,

        Started = 10,

        OneMinuteAway = 20,

        Arrived = 30,

        OnRide = 40,

        DropOffReadyForPayment = 50,

        UnpaidWaitingForCash = 60,

        PaymentFailedWaitingForCash = 70,

        PaymentFailedWaitingForClientPayment = 80,

        FinishedUnpaid = 1000,

        FinishedPaid = 1010,

        FinishedPaidWithCash = 1015,

        FinishedPaidOffline = 1020,
    }
}
