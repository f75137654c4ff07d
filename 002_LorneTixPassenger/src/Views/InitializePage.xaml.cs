/*
 * Hands the page to its bound view model and, each time the page appears, stores its iOS safe-area
 * insets on ViewModelBase. Hide only runs its callback.
 */
using LorneTix.Passenger.ViewModels;
using LorneTix.Passenger.ViewModels.Base;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InitializePage : ContentPage
    {
        readonly Animation _logoIn;
        readonly Animation _logoOut;



        private InitializePageViewModel ViewModel
        {
            // A null BindingContext makes this return null, and any other type throws
            // InvalidCastException.
            get { return (InitializePageViewModel)BindingContext; }
        }

        public InitializePage()
        {
            InitializeComponent();

            // The view model must already be bound here, or this line throws.
            ViewModel.Page = this;
        }

        public void Show()
        {

        }

        public void Hide(Action action)
        {
            if (action != null)
                action();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A static property, so all view models share the insets from the last page that
            // appeared.
            ViewModelBase.PageInsets = On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
        }
    }
}
