using Prism.Events;

namespace LorneTix.Passenger.Events
{
    /// <summary>
    /// Asks the main page to navigate to a menu entry from inside the master-detail page.
    /// </summary>
    public class MasterDetailWorkAroundNavigateEvent : PubSubEvent<NavigationContext>
    {
    }
}
