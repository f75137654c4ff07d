/*
 * Names the booking request whose pickup date and time changed.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class ChangedPickupDateTime
    {
        public long BookingRequestId { get; set; }
        public string Name { get; set; }
    }
}
