/*
 * Declares a single operation that hides the on-screen keyboard.
 */
namespace LorneTix.Passenger.Interfaces
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }
}
