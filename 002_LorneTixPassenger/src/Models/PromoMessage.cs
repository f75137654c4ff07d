/*
 * Holds a promotional message's title and body text.
 */
namespace LorneTix.Passenger.Models
{
    public class PromoMessage
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
