/*
 * Backs the page shown when location is required. It only passes the navigation, dialog and
 * settings services on to ViewModelBase and adds no behavior of its own.
 */
using LorneTix.Passenger.ViewModels.Base;
using Prism.Navigation;
using Prism.Services;
using Rensaria.Services.Abstractions;

namespace LorneTix.Passenger.ViewModels
{
    public class LocationRequiredPageViewModel : ViewModelBase
    {
        public LocationRequiredPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ISettingsService settingsService)
            : base(navigationService, pageDialogService, settingsService)
        {
        }
    }
}
