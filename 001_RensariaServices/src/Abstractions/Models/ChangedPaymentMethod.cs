/*
 * Names the booking request whose payment method changed, by id and name.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class ChangedPaymentMethod
    {
        public long BookingRequestId { get; set; }
        public string Name { get; set; }
    }
}
