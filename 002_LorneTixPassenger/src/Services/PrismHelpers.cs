/*
 * Registers a page for navigation under its view model's type name and navigates by that same
 * name, so the two must be used as a pair. The names from NavigationHelper, which drop
 * "ViewModel", do not match these.
 */
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace LorneTix.Passenger.Services
{
    public static class PrismHelpers
    {
        public static void RegisterForViewModelNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry)
            where TView : Page
            where TViewModel : class
        {
            containerRegistry.RegisterForNavigation<TView, TViewModel>(typeof(TViewModel).Name);
        }

        public static async Task<INavigationResult> NavigateAsync<TViewModel>(this INavigationService navigationService)
            where TViewModel : class
        {
            return await navigationService.NavigateAsync(typeof(TViewModel).Name);
        }
    }
}
