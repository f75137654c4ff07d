/*
 * Declares starting a location service and reading whether it is enabled.
 */
namespace LorneTix.Passenger.Interfaces
{
    public interface ILocationServiceManager
    {
        void Start();
        bool IsEnabled { get; }
    }
}
