/*
 * Holds one walkthrough entry as a JSON string.
 */
namespace LorneTix.Passenger.Models
{
    public class WalkthroughtItem
    {
        public string JSON { get; set; }
    }
}
