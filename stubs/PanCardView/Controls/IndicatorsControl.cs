// Stand-in for PanCardView: IndicatorsControl, the carousel's position dots backed by the Forms IndicatorView.
using System.Linq;
using Xamarin.Forms;

namespace PanCardView.Controls
{
    public class IndicatorsControl : IndicatorView
    {
        public static readonly BindableProperty SelectedIndicatorStyleProperty = BindableProperty.Create(nameof(SelectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl),
            propertyChanged: (b, o, n) => ((IndicatorsControl)b).OnStyleChanged());

        public static readonly BindableProperty UnselectedIndicatorStyleProperty = BindableProperty.Create(nameof(UnselectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl),
            propertyChanged: (b, o, n) => ((IndicatorsControl)b).OnStyleChanged());

        public IndicatorsControl()
        {
            VerticalOptions = LayoutOptions.End;
            IndicatorTemplate = new DataTemplate(() => new Frame { WidthRequest = 10, HeightRequest = 10, CornerRadius = 5, Padding = 0, HasShadow = false });
            IndicatorLayout.ChildAdded += (sender, args) => ApplyStyles();
        }

        public Style SelectedIndicatorStyle
        {
            get => (Style)GetValue(SelectedIndicatorStyleProperty);
            set => SetValue(SelectedIndicatorStyleProperty, value);
        }

        public Style UnselectedIndicatorStyle
        {
            get => (Style)GetValue(UnselectedIndicatorStyleProperty);
            set => SetValue(UnselectedIndicatorStyleProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(Position))
            {
                ApplyStyles();
            }
        }

        // The base view paints each dot's background itself, so the styles' background colours are handed to it.
        private void OnStyleChanged()
        {
            SelectedIndicatorColor = BackgroundOf(SelectedIndicatorStyle) ?? Color.Gray;
            IndicatorColor = BackgroundOf(UnselectedIndicatorStyle) ?? Color.Silver;
            ApplyStyles();
        }

        private static Color? BackgroundOf(Style style) =>
            style?.Setters.Where(s => s.Property == BackgroundColorProperty).Select(s => s.Value).OfType<Color>().Cast<Color?>().FirstOrDefault();

        private void ApplyStyles()
        {
            var indicators = IndicatorLayout?.Children;
            if (indicators == null)
            {
                return;
            }

            for (var i = 0; i < indicators.Count; i++)
            {
                indicators[i].Style = i == Position ? SelectedIndicatorStyle : UnselectedIndicatorStyle;
            }
        }
    }
}
