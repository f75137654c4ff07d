using LorneTix.Passenger.Controls.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class ChooseLocationsView : Grid
    {
        public ChooseLocationsView()
        {
            // Assigns TabViewCtrl from the XAML, so it must run before SetTabIndex.
            InitializeComponent();
        }

        public void SetTabIndex( int position )
        {
            // false switches tabs without animation.
            TabViewCtrl.SetPosition( position, false );
        }
    }
}
