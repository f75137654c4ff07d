/*
 * Declares cancelling a notification described by a key/value argument dictionary.
 */
using System.Collections.Generic;

namespace LorneTix.Passenger.Interfaces
{
    public interface INotificationService
    {
        void Cancel(IDictionary<string, object> args);
    }
}
