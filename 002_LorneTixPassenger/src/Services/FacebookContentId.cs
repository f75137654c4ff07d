/*
 * Groups constant content id strings for food offers, booking now, booking later and boat details,
 * so callers share one spelling of each id.
 */
namespace LorneTix.Passenger.Services
{
    public static class FacebookContentId
    {
        public const string AegeanFoodOffers = "cid_aegean_food_offers";
        public const string BookNow = "cid_book_now";
        public const string BookLater = "cid_book_later";
        public const string BoatDetails = "cid_boat_details";
    }
}
