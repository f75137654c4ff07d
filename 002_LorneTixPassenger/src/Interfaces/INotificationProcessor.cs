/*
 * Declares a notification handler contract: a caller can first ask CanProcess whether the
 * key/value payload is accepted, then pass that payload to ProcessNotification.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LorneTix.Passenger.Interfaces
{
    public interface INotificationProcessor
    {
        Task<bool> CanProcess(IDictionary<string, object> args);

        Task ProcessNotification(IDictionary<string, object> args);
    }
}
