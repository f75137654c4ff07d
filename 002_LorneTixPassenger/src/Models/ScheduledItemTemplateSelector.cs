/*
 * Chooses the list template for a ScheduledItem. An item without a job-history view model,
 * including one built from null, gets the client-booking template; any other item gets the
 * job-history template. An item that is not a ScheduledItem makes the cast throw.
 */
using Xamarin.Forms;

namespace LorneTix.Passenger.Models
{
    public class ScheduledItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate JobHistoryTemplate { get; set; }

        public DataTemplate ClientBookingTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (((ScheduledItem)item).JobHistoryViewModel == null)
            {
                return ClientBookingTemplate;
            }
            else
            {
                return JobHistoryTemplate;
            }
        }
    }
}
