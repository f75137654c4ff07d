using Prism.Events;

namespace LorneTix.Passenger.Events
{
    /// <summary>
    /// Opens (true) or closes (false) the side menu.
    /// </summary>
    public class ShowHideMenuEvent : PubSubEvent<bool>
    {
    }
}
