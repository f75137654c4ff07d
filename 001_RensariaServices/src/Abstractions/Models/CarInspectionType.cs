/*
 * Names the six car inspection points, numbered 0 through 5.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public enum CarInspectionType
    {
        BeginShift = 0,

        EndShift = 1,

        OwnerPickup = 2,

        ClientDelivery = 3,

        ClientReturn = 4,

        OwnerDropoff = 5,
    }
}
