/*
 * Declares turning a path into a cache path that is returned, or created when needed.
 */
namespace LorneTix.Passenger.Services
{
    public interface IDiskCache
    {
        string GetOrCreatePath(string path);
    }
}
