/*
 * Lists the modes for choosing locations, with None as the zero default.
 */
namespace LorneTix.Passenger.ViewModels
{
    public enum LocationMode
    {
        None,
        Pickup,
        DropOff,
        OnlyPickup,
        OnlyDropOff,
        OnTripDropOff,
        AegeanFoodDropOff
    }
}
