/*
 * Labels pins. Empty is set to zero explicitly, so Pickup, Dropoff and Driver take the values 1, 2
 * and 3.
 */
namespace LorneTix.Passenger.ViewModels
{
    public enum PinType
    {        
        Empty = 0,
        Pickup,
        Dropoff,
        Driver
    }
}
