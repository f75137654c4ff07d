/*
 * Declares event logging for registration, bookings, offers and content views. Booking and offer
 * amounts default to the "EUR" currency when the caller passes none.
 */
namespace LorneTix.Passenger.Services
{
    public interface IFacebookEventService
    {
        void LogCompletedRegistration();
        void LogBooking(bool bookNow, double purchaseAmount, string currency = "EUR");
        void LogOffer(string offerId, double purchaseAmount, string currency = "EUR");
        void LogContentView(string contentType, string contentId);
    }
}
