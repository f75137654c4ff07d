/*
 * Keeps the side menu's shown state and its swipe gesture in step: a published ShowHideMenuEvent
 * value opens or closes the menu and sets swiping to match.
 */
#nullable disable
using LorneTix.Passenger.Events;
using Prism.Events;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace LorneTix.Passenger.Views
{
    public partial class MasterDetailPage
    {
        private ViewModels.MasterDetailPageViewModel ViewModel => (ViewModels.MasterDetailPageViewModel) BindingContext;

        public MasterDetailPage(IEventAggregator eventAggregator)
        {
            InitializeComponent();

            // Each value published after construction reaches this handler; true shows the menu
            // and allows swiping, false hides it and blocks swiping.
            eventAggregator.GetEvent<ShowHideMenuEvent>()
                           .Subscribe(x =>
                                      {
                                          IsPresented = x;
                                          IsGestureEnabled = x;
                                      });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ((Xamarin.Forms.Page)this).On<iOS>().SafeAreaInsets();
        }

        private void MasterDetailPage_OnIsPresentedChanged(object sender, System.EventArgs e)
        {
            // However the menu opens or closes, swiping follows, so a closed menu cannot be swiped
            // open.
            IsGestureEnabled = IsPresented;
        }
    }
}
