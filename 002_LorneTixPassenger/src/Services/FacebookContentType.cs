/*
 * Groups constant content type strings for food, food offer details, food checkout and booking, so
 * callers pass one fixed spelling of each type.
 */
namespace LorneTix.Passenger.Services
{
    public static class FacebookContentType
    {
        public const string AegeanFood = "ct_aegean_food";
        public const string AegeanFoodOfferDetails = "ct_aegean_food_offerdetails";
        public const string AegeanFoodCheckout = "ct_aegean_food_checkout";
        public const string Booking = "ct_booking";
    }
}
