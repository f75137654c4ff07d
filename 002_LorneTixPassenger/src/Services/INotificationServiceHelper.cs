/*
 * Declares an asynchronous reset of the notification token.
 */
using System.Threading.Tasks;

namespace LorneTix.Passenger.Services
{
    public interface INotificationServiceHelper
    {
        Task ResetToken();
    }
}
