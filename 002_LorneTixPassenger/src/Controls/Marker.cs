using Xamarin.Forms;

namespace LorneTix.Passenger.Controls
{
    /// <summary>
    /// The pin over the centre of the map. It is lifted by half its height, so the image's bottom
    /// tip, not its middle, marks the centre.
    /// </summary>
    public class Marker : ContentView
    {
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(Marker), null);

        public Marker()
        {
            var image = new Image { Aspect = Aspect.AspectFit, HeightRequest = 48 };
            image.SetBinding(Xamarin.Forms.Image.SourceProperty, new Binding(nameof(Image), source: this));
            Content = image;
        }

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            TranslationY = -height / 2;
        }
    }
}
