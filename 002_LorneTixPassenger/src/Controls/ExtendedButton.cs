/*
 * Swaps a button's Style for DisabledStyle while the button is disabled, and puts the earlier
 * Style back once it is enabled again. A change of IsEnabled or of DisabledStyle leads to
 * UpdateStyle, which saves the current Style in a field before replacing it.
 */
using Xamarin.Forms;

namespace LorneTix.Passenger.Controls
{
    /// <summary>
    /// A button that takes DisabledStyle while it is disabled and its own Style again once
    /// enabled.
    /// </summary>
    public class ExtendedButton : Button
    {
        public static readonly BindableProperty DisabledStyleProperty =
            BindableProperty.Create(nameof(DisabledStyle), typeof(Style), typeof(ExtendedButton), null,
                propertyChanged: (bindable, oldValue, newValue) => ((ExtendedButton)bindable).UpdateStyle());

        /// <summary>
        /// Holds the Style the button had when it was last switched to DisabledStyle. It stays null
        /// until then, so enabling the button before that leaves Style untouched.
        /// </summary>
        private Style _enabledStyle;

        public Style DisabledStyle
        {
            get => (Style)GetValue(DisabledStyleProperty);
            set => SetValue(DisabledStyleProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == IsEnabledProperty.PropertyName)
            {
                UpdateStyle();
            }
        }

        private void UpdateStyle()
        {
            if (DisabledStyle == null)
            {
                return;
            }

            if (!IsEnabled)
            {
                // This guard keeps a repeated call while disabled from saving DisabledStyle itself
                // as the style to restore.
                if (Style != DisabledStyle)
                {
                    _enabledStyle = Style;
                    Style = DisabledStyle;
                }
            }
            else if (_enabledStyle != null)
            {
                Style = _enabledStyle;
            }
        }
    }
}
