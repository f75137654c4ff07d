/*
 * Task states numbered 1 to 7; the default value 0 matches none.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public enum TorrizoTaskStatus
    {
        Pending = 1,

        Starting = 2,

        Started = 3,

        Ending = 4,

        Ended = 5,

        Canceling = 6,

        Canceled = 7,
    }
}
