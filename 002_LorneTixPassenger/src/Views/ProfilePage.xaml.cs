/*
 * Code-behind for a Xamarin.Forms profile page that moves keyboard focus between entry fields as
 * the page's view model switches between password and edit modes.
 */
using System.ComponentModel;
using LorneTix.Passenger.ViewModels;
using Prism.Common;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        public ProfilePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Entering password mode focuses the current-password entry, and leaving it returns focus
        /// to the first-name entry.
        /// </summary>
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ProfilePageViewModel model = BindingContext as ProfilePageViewModel;

            if (e.PropertyName == nameof(ProfilePageViewModel.IsInPasswordMode))
            {
                if (model.IsInPasswordMode)
                {
                    CurrentPasswordEntry.Focus();
                }
                else
                {
                    FirstNameEntry.Focus();
                }
            }

            // Turning edit mode on also focuses the first-name entry, while turning it off leaves
            // focus where it is.
            if (e.PropertyName == nameof(ProfilePageViewModel.IsInEditMode))
            {
                if (model.IsInEditMode)
                {
                    FirstNameEntry.Focus();
                }
            }
        }
    }
}
