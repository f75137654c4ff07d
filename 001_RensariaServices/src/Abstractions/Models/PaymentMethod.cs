/*
 * Two payment choices; the default value 0 matches no member.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public enum PaymentMethod
    {
        Cash = 1,

        Auto = 2,
    }
}
