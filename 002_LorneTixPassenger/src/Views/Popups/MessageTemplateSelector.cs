using Rensaria.Services.Internals;
using Xamarin.Forms;

namespace LorneTix.Passenger.Views.Popups
{
    /// <summary>
    /// Chat rows: IncomingDataTemplate for messages from the driver, OutgoingDataTemplate for the
    /// passenger's own, and EmptyDataTemplate for a row that is not a message or has no text.
    /// </summary>
    public class MessageTemplateSelector : DataTemplateSelector
    {
        public DataTemplate EmptyDataTemplate { get; set; }
        public DataTemplate IncomingDataTemplate { get; set; }
        public DataTemplate OutgoingDataTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (!(item is MessagingLogEntryViewModel message) || message.Payload == null)
                return EmptyDataTemplate;

            return message.Incoming ? IncomingDataTemplate : OutgoingDataTemplate;
        }
    }
}
