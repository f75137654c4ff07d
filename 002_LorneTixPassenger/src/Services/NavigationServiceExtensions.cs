/*
 * Adds navigation calls that throw instead of returning a failed result, plus shortcuts to fixed
 * pages. Every shortcut ends in SafeNavigateAsync. Fixed pages are reached through absolute URIs
 * that AbsoluteUri builds from the app's base URI, an optional path prefix and the page type name.
 * View model targets use the relative name from NavigationHelper. A failed navigation surfaces as
 * a NavigationException that carries the result's exception as its inner exception.
 */
using System;
using System.Threading.Tasks;
using LorneTix.Passenger.ViewModels;
using LorneTix.Passenger.ViewModels.Base;
using LorneTix.Passenger.Views;
using Prism.Navigation;
using Xamarin.Forms;

namespace LorneTix.Passenger.Services
{
    public static class NavigationServiceExtensions
    {
        public static Task SafeNavigateAsync(this INavigationService @this, string page)
        {
            return SafeNavigateAsync(@this, page, null);
        }

        /// <summary>
        /// On success the method returns quietly; otherwise the failure becomes an exception, so
        /// callers need try/catch rather than a check of a result.
        /// </summary>
        public static async Task SafeNavigateAsync(this INavigationService @this, string page, INavigationParameters parameters)
        {
            var result = await @this.NavigateAsync(page, parameters);
            if (result.Success)
            {
                return;
            }

            throw new NavigationException("Navigation Error", result.Exception);
        }

        public static Task SafeNavigateAsync(this INavigationService @this, Uri page)
        {
            return SafeNavigateAsync(@this, page, null);
        }

        public static async Task SafeNavigateAsync(this INavigationService @this, Uri page, INavigationParameters parameters)
        {
            // Unlike the string overload, this continues without the captured context, so the
            // check and throw below may run off the UI thread.
            var result = await @this.NavigateAsync(page, parameters).ConfigureAwait(false);
            if (result.Success)
            {
                return;
            }

            throw new NavigationException("Navigation Error", result.Exception);
        }

        public static Task NavigateToInitializePageAsync(this INavigationService @this)
        {
            return NavigateToInitializePageAsync(@this, null);
        }

        public static Task NavigateToInitializePageAsync(this INavigationService @this, NavigationParameters navigationParameters)
        {
            return SafeNavigateAsync(@this, AbsoluteUri<InitializePage>(), navigationParameters);
        }

        public static Task NavigateToWelcomePageAsync(this INavigationService @this)
        {
            // Builds base/Navigation/WelcomePage; the welcome back overload below adds WelcomePage
            // as a further segment before WelcomeBackPage.
            return SafeNavigateAsync(@this, AbsoluteUri<WelcomePage>("Navigation"));
        }

        public static Task NavigateToWelcomeBackPageAsync(this INavigationService @this, NavigationParameters navigationParameters)
        {
            return SafeNavigateAsync(@this, AbsoluteUri<WelcomeBackPage>("Navigation/WelcomePage"), navigationParameters);
        }

        public static Task NavigateToMainPageAsync(this INavigationService @this)
        {
            return NavigateToMainPageAsync(@this, null);
        }

        public static Task NavigateToMainPageAsync(this INavigationService @this, INavigationParameters parameters)
        {
            return SafeNavigateAsync(@this, AbsoluteUri<MainPage>("Master/Navigation"), parameters);
        }

        public static Task NavigateToViewModelAsync<TViewModel>(this INavigationService @this) where TViewModel : ViewModelBase
        {
            return SafeNavigateAsync(@this, NavigationHelper.PageOfViewModel<TViewModel>());
        }

        public static Task NavigateToViewModelAsync<TViewModel>(this INavigationService @this, INavigationParameters parameters) where TViewModel : ViewModelBase
        {
            return SafeNavigateAsync(@this, NavigationHelper.PageOfViewModel<TViewModel>(), parameters);
        }

        /// <summary>
        /// A null or whitespace-only prefix is ignored. For example, MainPage with
        /// "Master/Navigation" gives the base URI followed by /Master/Navigation/MainPage.
        /// </summary>
        private static Uri AbsoluteUri<TPage>(string pathPrefix = null) where TPage : Page
        {
            string appUri = "app://com.lornetix.passenger";
            if (!string.IsNullOrWhiteSpace(pathPrefix))
                appUri += "/" + pathPrefix;
            return new Uri($"{appUri}/{typeof(TPage).Name}", UriKind.Absolute);
        }
    }
}
