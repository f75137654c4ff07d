/*
 * Names a canceled booking by its long id and a name.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class CanceledTorrizoBooking
    {
        public long BookingId { get; set; }
        public string Name { get; set; }
    }
}
