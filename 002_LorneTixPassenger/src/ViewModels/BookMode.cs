/*
 * Selects the booking flow: book now, book later or a food order.
 */
namespace LorneTix.Passenger.ViewModels
{
    public enum BookMode
    {
        BookNow,
        BookLater,
        AegeanFood
    }
}
