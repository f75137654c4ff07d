/*
 * Enumerates credit card types, with Visa first and so the default zero value.
 */
namespace LorneTix.Passenger.ViewModels
{
    public enum CreditCardTypeType
    {
        Visa, MasterCard, Discover, Amex, Switch, Solo
    }
}
