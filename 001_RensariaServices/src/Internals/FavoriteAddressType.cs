/*
 * Favorite address kinds numbered 1 to 3; the default value 0 matches none.
 */
namespace Rensaria.Services.Internals
{
    public enum FavoriteAddressType
    {
        Home = 1,
        Work = 2,
        Other = 3,
    }
}
