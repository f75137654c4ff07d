/*
 * Enumerates card brands, with Unknown first and so the default zero value.
 */
namespace LorneTix.Passenger.Models
{
    public enum StripeCardType
    {
        Unknown,
        AmericanExpress,
        DinersClub,
        Discover,
        JCB,
        MasterCard,
        Visa
    }
}
