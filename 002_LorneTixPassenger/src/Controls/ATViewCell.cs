/*
 * A ViewCell subclass whose constructor adds nothing beyond the base cell.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Controls
{
    public class ATViewCell : ViewCell
    {
        public ATViewCell()
        {
        }
    }
}
