/*
 * Header layout built from compiled XAML that lets callers move focus into its pickup or dropoff
 * entry control.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorneTix.Passenger.Controls;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseLocationsHeaderView : StackLayout
    {
        public ChooseLocationsHeaderView()
        {
            // Must run first, since it creates the named entry controls the focus methods use.
            InitializeComponent();
        }

        public void FocusPickupEntry() => PickupEntryCtrl.FocusEntry();
        public void FocusDropoffEntry() => DropoffEntryCtrl.FocusEntry();
    }
}
