using Prism.Navigation;

namespace LorneTix.Passenger.Events
{
    /// <summary>
    /// A navigation path and its parameters, handed from the menu to the main page.
    /// </summary>
    public class NavigationContext
    {
        public string Path { get; set; }

        public NavigationParameters Parameters { get; set; }
    }
}
