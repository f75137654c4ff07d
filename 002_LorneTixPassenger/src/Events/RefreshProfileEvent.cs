using Prism.Events;

namespace LorneTix.Passenger.Events
{
    /// <summary>
    /// Tells the menu that the profile has changed and must be reloaded.
    /// </summary>
    public class RefreshProfileEvent : PubSubEvent<bool>
    {
    }
}
