// Stand-in for PayPal.Forms (a billing service): the future-payments consent answers Cancelled and
// the client metadata id is empty; only a test's own CrossPayPalManager.NextResult changes the answer.
using System.Threading;
using System.Threading.Tasks;
using PayPal.Forms.Abstractions;
using Xamarin.Essentials.Hosting;

namespace PayPal.Forms.Abstractions
{
    public enum PayPalStatus
    {
        Cancelled,
        Error,
        Successful
    }

    public class FuturePaymentsResult
    {
        public PayPalStatus Status { get; set; }

        public string ErrorMessage { get; set; }

        public FuturePaymentsServerResponse ServerResponse { get; set; }
    }

    public class FuturePaymentsServerResponse
    {
        public FuturePaymentsAuthorization Response { get; set; }
    }

    public class FuturePaymentsAuthorization
    {
        public string Code { get; set; }
    }
}

namespace PayPal.Forms
{
    public interface IPayPalManager
    {
        string ClientMetadataId { get; }

        Task<FuturePaymentsResult> RequestFuturePayments();
    }

    public static class CrossPayPalManager
    {
        private static FuturePaymentsResult _nextResult;

        public static IPayPalManager Current { get; } = new PayPalManager();

        /// <summary>The answer of the next consent request, taken once; unset, the user cancels.</summary>
        public static FuturePaymentsResult NextResult
        {
            get => Volatile.Read(ref _nextResult);
            set => Volatile.Write(ref _nextResult, value);
        }

        private sealed class PayPalManager : IPayPalManager
        {
            public string ClientMetadataId => string.Empty;

            public Task<FuturePaymentsResult> RequestFuturePayments()
            {
                var result = Interlocked.Exchange(ref _nextResult, null) ?? new FuturePaymentsResult { Status = PayPalStatus.Cancelled };
                DeviceHost.Log("paypal", "future payments " + result.Status);
                return Task.FromResult(result);
            }
        }
    }
}
