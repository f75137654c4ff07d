/*
 * Identifies which app, passenger or driver; the default value 0 is Unknown.
 */
namespace Rensaria.Services.Internals
{
    public enum AppType
    {
        Unknown = 0,
        Passenger = 1,
        Driver = 2,
    }
}
