/*
 * Members take implicit values 0 to 4, so inserting one shifts every later value.
 */
namespace Rensaria.Services.Google.Maps.Shared
{
    public enum LocationType
    {
        /* Location Types */

        Unknown,

        Rooftop,

        RangeInterpolated,

        GeometricCenter,

        Approximate,
    }
}
