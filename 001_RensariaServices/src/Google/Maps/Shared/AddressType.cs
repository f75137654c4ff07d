/*
 * Address and address-component kinds that mirror the type tags in Google geocoding results. The
 * values are not in declaration order, and 33 to 39 are unused.
 */
namespace Rensaria.Services.Google.Maps.Shared
{
    public enum AddressType
    {
        Unknown = 0,

        /* Address types */

        StreetAddress = 1,

        Route = 2,

        Intersection = 3,

        Political = 4,

        Country = 5,

        AdministrativeAreaLevel1 = 6,

        AdministrativeAreaLevel2 = 7,

        AdministrativeAreaLevel3 = 8,

        /// <summary>
        /// Numbering jumps to 31 and 32 here. Any new member needs a number not already in use, or
        /// two names would share one value.
        /// </summary>
        AdministrativeAreaLevel4 = 31,

        AdministrativeAreaLevel5 = 32,

        ColloquialArea = 9,

        Locality = 10,

        Sublocality = 11,

        SublocalityLevel1 = 26,

        SublocalityLevel2 = 27,

        SublocalityLevel3 = 28,

        SublocalityLevel4 = 29,

        SublocalityLevel5 = 30,

        Neighborhood = 12,

        Premise = 13,

        Subpremise = 14,

        PostalCode = 15,

        NaturalFeature = 16,

        Airport = 17,

        Park = 18,

        PointOfInterest = 19,

        PostBox = 20,

        StreetNumber = 21,

        Floor = 22,

        Room = 23,

        /* Address Component Types */

        PostalTown = 24,

        PostalCodePrefix = 25,

        PostalCodeSuffix = 40,
    }
}
