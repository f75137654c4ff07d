using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    /// <summary>
    /// The accept box for the terms, with links that run the binding context's
    /// OpenTermsAndConditionsCommand and OpenPrivacyPolicyCommand.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LegalTermsView : ContentView
    {
        /// <summary>
        /// TwoWay, so ticking the box writes back to the bound source.
        /// </summary>
        public static readonly BindableProperty IsAcceptedProperty =
            BindableProperty.Create(nameof(IsAccepted), typeof(bool), typeof(LegalTermsView), false, BindingMode.TwoWay);

        public bool IsAccepted
        {
            get => (bool)GetValue(IsAcceptedProperty);
            set => SetValue(IsAcceptedProperty, value);
        }

        public LegalTermsView()
        {
            InitializeComponent();
        }
    }
}
