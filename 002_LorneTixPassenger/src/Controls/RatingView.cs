/*
 * Displays a row of five tappable images that shows and sets an integer Rating. A change to
 * Rating, ActiveImage or InactiveImage calls OnChanged, which repaints every image as active or
 * inactive. Tapping an image sends its 1-based position through a DelegateCommand that writes
 * Rating, and that write triggers the repaint.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using FFImageLoading.Forms;
using Prism.Commands;

namespace LorneTix.Passenger.Controls
{
    public class RatingView : StackLayout
    {
        /// <summary>
        /// TwoWay binding lets a Rating set by a tap flow back to the bound source.
        /// </summary>
        public static readonly BindableProperty RatingProperty =
            BindableProperty.Create(nameof(Rating), typeof(int), typeof(RatingView), 0,
                BindingMode.TwoWay, propertyChanged: (bindable, value, newValue) => ((RatingView) bindable).OnChanged());

        public int Rating
        {
            get => (int) GetValue(RatingProperty);
            set => SetValue(RatingProperty, value);
        }

        public static readonly BindableProperty ActiveImageProperty =
            BindableProperty.Create(nameof(ActiveImage), typeof(ImageSource), typeof(RatingView), null,
                BindingMode.Default, propertyChanged: (bindable, value, newValue) => ((RatingView) bindable).OnChanged());

        public ImageSource ActiveImage
        {
            get => (ImageSource) GetValue(ActiveImageProperty);
            set => SetValue(ActiveImageProperty, value);
        }

        public static readonly BindableProperty InactiveImageProperty =
            BindableProperty.Create(nameof(InactiveImage), typeof(ImageSource), typeof(RatingView), null,
                BindingMode.Default, propertyChanged: (bindable, value, newValue) => ((RatingView) bindable).OnChanged());

        public ImageSource InactiveImage
        {
            get => (ImageSource) GetValue(InactiveImageProperty);
            set => SetValue(InactiveImageProperty, value);
        }

        /// <summary>
        /// OnChanged loops to a literal 5, so this length must stay five.
        /// </summary>
        private readonly CachedImage[] _images = new CachedImage[5];

        public RatingView()
        {
            Orientation = StackOrientation.Horizontal;

            for (var i = 0; i < _images.Length; i++)
            {
                // InactiveImage is still null here, so images get a real source only once a
                // property change runs OnChanged.
                _images[i] = new CachedImage {Source = InactiveImage};

                // Tapping the third image, for example, passes 3 as the parameter and sets Rating
                // to 3.
                _images[i].GestureRecognizers.Add(new TapGestureRecognizer
                {

                    Command = new DelegateCommand<int?>(newRating =>
                    {
                        // A null parameter leaves Rating unchanged.
                        if (newRating == null)
                        {
                            return;
                        }

                        Rating = newRating.Value;
                    }),

                    CommandParameter = i + 1
                });

                Children.Add(_images[i]);
            }
        }

        private void OnChanged()
        {
            for (var i = 0; i < 5; i++)
            {
                // With Rating 3, indices 0 to 2 are active and 3 to 4 inactive. A Rating of 0 or
                // below makes all five inactive, and 5 or above makes all five active.
                _images[i].Source = i < Rating ? ActiveImage : InactiveImage;
            }
        }
    }
}
