/*
 * Tells navigation data apart from error data.
 */
namespace LorneTix.Passenger.Services
{
    public enum NavigationDataType
    {
        Navigation,
        Error
    }
}
