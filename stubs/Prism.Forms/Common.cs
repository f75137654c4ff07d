// Stand-in for Prism.Forms: Prism.Common IPageAware and PageUtilities, Prism.AppModel IPageLifecycleAware.
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Common
{
    public interface IPageAware
    {
        Page Page { get; set; }
    }

    public static class PageUtilities
    {
        public static bool CanNavigate(object page, INavigationParameters parameters)
        {
            if (page is IConfirmNavigation confirm)
            {
                return confirm.CanNavigate(parameters);
            }

            return !((page as BindableObject)?.BindingContext is IConfirmNavigation viewModel) || viewModel.CanNavigate(parameters);
        }

        /// <summary>
        /// Descends only through Flyout details and navigation stacks from MainPage; Prism's
        /// version also starts at the top modal page and enters a TabbedPage's current tab.
        /// </summary>
        internal static Page GetCurrentPage()
        {
            var page = Application.Current?.MainPage;
            while (true)
            {
                switch (page)
                {
                    case FlyoutPage flyout when flyout.Detail != null:
                        page = flyout.Detail;
                        break;
                    case NavigationPage navigation when navigation.CurrentPage != null:
                        page = navigation.CurrentPage;
                        break;
                    default:
                        return page;
                }
            }
        }
    }
}

namespace Prism.AppModel
{
    public interface IPageLifecycleAware
    {
        void OnAppearing();

        void OnDisappearing();
    }
}
