/*
 * Declares moving a map pin to a new position with a bearing.
 */
using Xamarin.Forms.GoogleMaps;

namespace LorneTix.Passenger.Services
{
    public interface IMapService
    {
        void UpdatePin(Pin pin, Position position, float bearing);
    }
}
