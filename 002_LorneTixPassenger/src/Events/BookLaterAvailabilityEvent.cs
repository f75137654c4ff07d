using Prism.Events;

namespace LorneTix.Passenger.Events
{
    /// <summary>
    /// Tells whether booking a ride for later is offered now.
    /// </summary>
    public class BookLaterAvailabilityEvent : PubSubEvent<bool>
    {
    }
}
