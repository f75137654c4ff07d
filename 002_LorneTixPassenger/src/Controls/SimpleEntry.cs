/*
 * Subclasses Entry with an empty constructor, adding no behaviour.
 */
using Xamarin.Forms;

namespace LorneTix.Passenger.Controls
{
    public class SimpleEntry : Entry
    {
        public SimpleEntry()
        {

        }
    }
}
