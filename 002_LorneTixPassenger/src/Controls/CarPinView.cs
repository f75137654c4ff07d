using Xamarin.Forms;

namespace LorneTix.Passenger.Controls
{
    /// <summary>
    /// A car's map pin: the image at the given size on the given background.
    /// </summary>
    public class CarPinView : BindingPinView
    {
        public CarPinView(string image, double width, double height, Color background)
        {
            WidthRequest = width;
            HeightRequest = height;
            BackgroundColor = background;
            Content = new Image
            {
                Source = image,
                WidthRequest = width,
                HeightRequest = height,
                Aspect = Aspect.AspectFit
            };
        }
    }
}
