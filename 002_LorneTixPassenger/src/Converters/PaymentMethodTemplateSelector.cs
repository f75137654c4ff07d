/*
 * Chooses a payment method's display template by its Type text. CreditCard and PayPal map to their
 * own templates, and any other value, null included, gets the cash template.
 */
using LorneTix.Passenger.Models;
using Xamarin.Forms;

namespace LorneTix.Passenger.Converters
{
    public class PaymentMethodTemplateSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(
            object item,
            BindableObject container)
        {
            // An item of another type makes this cast throw, and a null item throws on Type.
            var paymentMethod = (PaymentMethodViewModel) item;
            switch (paymentMethod.Type)
            {
                case "CreditCard":
                {
                    return CreditCardTemplate;
                }
                case "PayPal":
                {
                    return PayPalTemplate;
                }
                default:
                {
                    return CashTemplate;
                }
            }
        }


        public DataTemplate CashTemplate { get; set; }
        public DataTemplate PayPalTemplate { get; set; }
        public DataTemplate CreditCardTemplate { get; set; }
    }
}
