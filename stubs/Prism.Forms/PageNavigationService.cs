// Stand-in for Prism.Forms: the page-bound navigation service behind INavigationService.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Prism.AppModel;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    internal class PageNavigationService : INavigationService
    {
        private static readonly ConditionalWeakTable<Page, PageNavigationService> _services = new ConditionalWeakTable<Page, PageNavigationService>();
        private static readonly HashSet<Page> _ownPops = new HashSet<Page>();
        private readonly Page _page;

        internal PageNavigationService(Page page)
        {
            _page = page;
        }

        internal static PageNavigationService For(Page page)
        {
            return _services.GetValue(page, p => new PageNavigationService(p));
        }

        public Task<INavigationResult> NavigateAsync(string name)
        {
            return NavigateAsync(name, null);
        }

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            return Run(parameters, p => Navigate(new Uri(name, UriKind.RelativeOrAbsolute), p));
        }

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters)
        {
            return Run(parameters, p => Navigate(uri, p));
        }

        public Task<INavigationResult> GoBackAsync()
        {
            return GoBackAsync(null);
        }

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            return Run(parameters, p => GoBack(CurrentPage(), p));
        }

        public Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null)
        {
            return Run(parameters, async p =>
            {
                var current = CurrentPage();
                var navigation = NavigationPageOf(current);
                p.Mode = NavigationMode.Back;
                var removed = navigation.Navigation.NavigationStack.Skip(1).Reverse().ToList();
                if (removed.Count == 0)
                {
                    return;
                }

                Confirm(current, p);
                await navigation.PopToRootAsync();
                // The removed pages only receive OnNavigatedFrom here, whereas Prism also destroys
                // each popped page through IDestructible.
                removed.ForEach(page => NavigatedFrom(page, p));
                NavigatedTo(navigation.RootPage, p);
            });
        }

        private static Task<INavigationResult> Run(INavigationParameters parameters, Func<NavigationParameters, Task> work)
        {
            return UiThread.Run<INavigationResult>(async () =>
            {
                try
                {
                    await work(NavigationParameters.From(parameters));
                    return new NavigationResult(null);
                }
                catch (Exception exception)
                {
                    return new NavigationResult(exception);
                }
            });
        }

        private Page CurrentPage()
        {
            return _page ?? PageUtilities.GetCurrentPage() ?? throw new InvalidOperationException("There is no current page.");
        }

        private Task Navigate(Uri uri, NavigationParameters p)
        {
            var path = uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString;
            var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var current = _page ?? PageUtilities.GetCurrentPage();
            if (uri.IsAbsoluteUri || current == null)
            {
                return NavigateAbsolute(segments, p);
            }

            var up = segments.TakeWhile(segment => segment == "..").Count();
            var names = segments.Skip(up).ToList();
            return names.Count == 0 ? GoBackFromDepth(current, up, p) : Push(current, names, up, p);
        }

        private static async Task NavigateAbsolute(IList<string> names, NavigationParameters p)
        {
            if (names.Count == 0)
            {
                throw new ArgumentException("The navigation URI names no page.");
            }

            p.Mode = NavigationMode.New;
            var old = PageUtilities.GetCurrentPage();
            if (old != null)
            {
                Confirm(old, p);
            }

            var pages = new List<Page>();
            Page holder = null;
            foreach (var name in names)
            {
                var page = CreatePage(name);
                switch (holder)
                {
                    case null:
                        break;
                    case NavigationPage navigation:
                        await navigation.PushAsync(page, false);
                        break;
                    case FlyoutPage flyout:
                        flyout.Detail = page;
                        break;
                    // A TabbedPage as holder ends up here and throws, whereas Prism selects the
                    // matching child tab.
                    default:
                        throw new InvalidOperationException($"'{name}' cannot be placed inside '{holder.GetType().Name}'.");
                }

                pages.Add(page);
                if (!(holder is NavigationPage))
                {
                    holder = page;
                }
            }

            if (old != null)
            {
                NavigatedFrom(old, p);
            }

            Application.Current.MainPage = pages[0];
            pages.ForEach(page => NavigatedTo(page, p));
        }

        private static async Task Push(Page current, IList<string> names, int up, NavigationParameters p)
        {
            p.Mode = NavigationMode.New;
            var navigation = NavigationPageOf(current);
            Confirm(current, p);
            var below = Below(navigation, current, up - 1);
            var pages = names.Select(CreatePage).ToList();
            foreach (var page in pages)
            {
                await navigation.PushAsync(page);
            }

            if (up > 0)
            {
                below.ForEach(page => navigation.Navigation.RemovePage(page));
                navigation.Navigation.RemovePage(current);
            }

            NavigatedFrom(current, p);
            pages.ForEach(page => NavigatedTo(page, p));
        }

        private static Task GoBackFromDepth(Page current, int up, NavigationParameters p)
        {
            var navigation = NavigationPageOf(current);
            Below(navigation, current, up - 1).ForEach(page => navigation.Navigation.RemovePage(page));
            return GoBack(current, p);
        }

        private static async Task GoBack(Page current, NavigationParameters p)
        {
            p.Mode = NavigationMode.Back;
            var navigation = NavigationPageOf(current);
            if (navigation.Navigation.NavigationStack.Count < 2)
            {
                throw new InvalidOperationException("There is no page to go back to.");
            }

            Confirm(current, p);
            if (navigation.CurrentPage != current)
            {
                navigation.Navigation.RemovePage(current);
                NavigatedFrom(current, p);
                return;
            }

            _ownPops.Add(current);
            try
            {
                await navigation.PopAsync();
            }
            finally
            {
                _ownPops.Remove(current);
            }

            NavigatedFrom(current, p);
            NavigatedTo(navigation.CurrentPage, p);
        }

        private static List<Page> Below(NavigationPage navigation, Page current, int count)
        {
            var stack = navigation.Navigation.NavigationStack.ToList();
            var index = stack.IndexOf(current);
            return stack.Take(index).Reverse().Take(Math.Max(0, count)).ToList();
        }

        private static NavigationPage NavigationPageOf(Page page)
        {
            // Relative navigation and going back need a NavigationPage here and fail without one,
            // whereas Prism falls back to modal navigation when the page has no NavigationPage.
            return page.Parent as NavigationPage ?? throw new InvalidOperationException($"{page.GetType().Name} is not in a NavigationPage.");
        }

        private static void Confirm(Page page, INavigationParameters p)
        {
            if (!PageUtilities.CanNavigate(page, p))
            {
                throw new InvalidOperationException($"{page.GetType().Name} did not allow the navigation.");
            }
        }

        private static Page CreatePage(string name)
        {
            var container = ContainerExtension.Current ?? throw new InvalidOperationException("No PrismApplication has built a container.");
            var page = container.ResolvePage(name);
            if (page.GetValue(ViewModelLocator.AutowireViewModelProperty) == null)
            {
                ViewModelLocator.Autowire(page);
            }

            page.Appearing += (sender, e) => Each<IPageLifecycleAware>(page, aware => aware.OnAppearing());
            page.Disappearing += (sender, e) => Each<IPageLifecycleAware>(page, aware => aware.OnDisappearing());
            if (page is NavigationPage navigation)
            {
                navigation.Popped += OnPopped;
            }

            return page;
        }

        private static void OnPopped(object sender, NavigationEventArgs e)
        {
            if (_ownPops.Contains(e.Page))
            {
                return;
            }

            var p = new NavigationParameters { Mode = NavigationMode.Back };
            NavigatedFrom(e.Page, p);
            NavigatedTo(((NavigationPage)sender).CurrentPage, p);
        }

        private static void NavigatedFrom(Page page, INavigationParameters p)
        {
            Each<INavigationAware>(page, aware => aware.OnNavigatedFrom(p));
        }

        private static void NavigatedTo(Page page, INavigationParameters p)
        {
            Each<INavigationAware>(page, aware => aware.OnNavigatedTo(p));
        }

        private static void Each<T>(Page page, Action<T> action) where T : class
        {
            if (page is T onPage)
            {
                action(onPage);
            }

            // A BindingContext inherited from the parent page belongs to that page, not to this one.
            if (page?.BindingContext is T onViewModel && !ReferenceEquals(onViewModel, page)
                && !ReferenceEquals(onViewModel, (page.Parent as BindableObject)?.BindingContext))
            {
                action(onViewModel);
            }
        }
    }
}
