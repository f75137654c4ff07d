using Xamarin.Forms;

namespace LorneTix.Passenger.Controls
{
    /// <summary>
    /// A view drawn into a map pin's icon; Invalidate asks for it to be measured and drawn again
    /// after its bound values change.
    /// </summary>
    public class BindingPinView : ContentView
    {
        public void Invalidate()
        {
            InvalidateMeasure();
        }
    }
}
