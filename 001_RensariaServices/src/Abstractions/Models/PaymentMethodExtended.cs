/*
 * Payment kinds numbered 0 to 4; the default value 0 is Unknown.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public enum PaymentMethodExtended
    {
        Unknown = 0,

        Cash = 1,

        PayPal = 2,

        CreditCard = 3,

        BankAccount = 4,
    }
}
