// Stand-in for PanCardView: CarouselView, a swipeable card carousel backed by the Forms CarouselView.
using System.Collections;
using Xamarin.Forms;

namespace PanCardView
{
    public class CarouselView : Grid
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselView),
            propertyChanged: (b, o, n) => ((CarouselView)b)._carousel.ItemsSource = (IEnumerable)n);

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselView),
            propertyChanged: (b, o, n) => ((CarouselView)b)._carousel.ItemTemplate = (DataTemplate)n);

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CarouselView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b)._carousel.Position = (int)n);

        public static readonly BindableProperty IsCyclicalProperty = BindableProperty.Create(nameof(IsCyclical), typeof(bool), typeof(CarouselView), true,
            propertyChanged: (b, o, n) => ((CarouselView)b)._carousel.Loop = (bool)n);

        private readonly Xamarin.Forms.CarouselView _carousel;

        public CarouselView()
        {
            _carousel = new Xamarin.Forms.CarouselView { Loop = IsCyclical };
            _carousel.PositionChanged += (sender, args) => SelectedIndex = args.CurrentPosition;
            Children.Add(_carousel);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public bool IsCyclical
        {
            get => (bool)GetValue(IsCyclicalProperty);
            set => SetValue(IsCyclicalProperty, value);
        }

        protected override void OnAdded(View view)
        {
            base.OnAdded(view);
            if (view is IndicatorView indicators)
            {
                _carousel.IndicatorView = indicators;
            }
        }
    }
}
