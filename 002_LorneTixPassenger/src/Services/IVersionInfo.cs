/*
 * Exposes two version strings: a plain version and a semantic version.
 */
namespace LorneTix.Passenger.Services
{
    public interface IVersionInfo
    {
        string Version { get; }
        string SemanticVersion { get; }
    }
}
