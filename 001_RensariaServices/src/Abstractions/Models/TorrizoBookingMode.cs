/*
 * Auto or Manual booking mode; the default value 0 names neither.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public enum TorrizoBookingMode
    {
        Auto = 1,
        Manual = 2,
    }
}
