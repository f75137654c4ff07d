/*
 * Fuel kinds numbered 1 to 3; the default value 0 matches no member.
 */
namespace Rensaria.Services.Internals
{
    public enum FuelType
    {
        Gas = 1,

        Diesel = 2,

        LPG = 3,
    }
}
