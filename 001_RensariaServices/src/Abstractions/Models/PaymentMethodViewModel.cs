/*
 * Type holds the kind of a payment method, with the three constants giving its expected values.
 * CardInfo or PayPalInfo carries the details for a card or PayPal kind.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class PaymentMethodViewModel
    {
        public const string CashType = "Cash";
        public const string CreditCardType = "CreditCard";
        public const string PayPalType = "PayPal";
        public string Type { get; set; }
        public CardViewModel CardInfo { get; set; }
        public PayPalInfoViewModel PayPalInfo { get; set; }
    }
}
