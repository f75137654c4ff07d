/*
 * Declares a single operation that closes the app.
 */
namespace LorneTix.Passenger.Services
{
    public interface ICloseAppService
    {
        void CloseApp();
    }
}
