/*
 * Pairs a booking id with the text of a message.
 */
namespace Rensaria.Services.Internals
{
    public class SendTextMessageBindingModel
    {
        public long BookingId { get; set; }
        public string Message { get; set; }
    }
}
