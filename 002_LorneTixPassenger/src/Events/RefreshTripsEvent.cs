using Prism.Events;

namespace LorneTix.Passenger.Events
{
    /// <summary>
    /// Asks the rides list to reload a tab ("UPCOMING").
    /// </summary>
    public class RefreshTripsEvent : PubSubEvent<string>
    {
    }
}
