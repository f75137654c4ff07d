/*
 * Lists main page stages from UnInitialized, the zero default, through ConfirmPickup.
 */
namespace LorneTix.Passenger.ViewModels
{
    public enum MainPageState
    {
        UnInitialized,
        Initial,
        InitialHalf, 
        ChooseDestination, 
        ChooseVehicle, 
        ConfirmPickup        
    }
}
