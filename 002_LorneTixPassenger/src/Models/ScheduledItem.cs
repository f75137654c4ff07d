/*
 * Wraps either a job-history entry or a client booking so both kinds can share one list. Each
 * constructor sets its own view model and leaves the other null.
 */
using Rensaria.Services.Internals;

namespace LorneTix.Passenger.Models
{
    public class ScheduledItem
    {
        public JobHistoryViewModel JobHistoryViewModel { get; }

        public ClientBookingViewModel ClientBookingViewModel { get; }

        public ScheduledItem(JobHistoryViewModel jobHistoryViewModel)
        {
            JobHistoryViewModel = jobHistoryViewModel;
            ClientBookingViewModel = null;
        }

        public ScheduledItem(ClientBookingViewModel clientBookingViewModel)
        {
            ClientBookingViewModel = clientBookingViewModel;
            JobHistoryViewModel = null;
        }
    }
}
