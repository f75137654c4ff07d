// Stand-in for Rg.Plugins.Popup: IPopupNavigation and PopupNavigation.Instance, a stack of popups
// shown above the application's pages.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>
    /// The library's IPopupNavigation also raises Pushing, Pushed, Popping and Popped events around
    /// each change, and this stub has none of them.
    /// </summary>
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();

        private sealed class PopupStackNavigation : IPopupNavigation
        {
            private readonly List<PopupPage> _stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack
            {
                get
                {
                    lock (_stack)
                    {
                        return _stack.ToArray();
                    }
                }
            }

            public Task PushAsync(PopupPage page, bool animate = true)
            {
                if (page == null)
                {
                    throw new ArgumentNullException(nameof(page));
                }

                return PopupMainThread.RunAsync(async () =>
                {
                    lock (_stack)
                    {
                        if (_stack.Contains(page))
                        {
                            throw new InvalidOperationException("The page has already been pushed.");
                        }

                        _stack.Add(page);
                    }

                    // The animate flag is ignored and nothing is drawn, since the page only gets a
                    // Parent and its appearing hooks. The library shows the popup on a platform
                    // overlay and animates it when animate is true.
                    page.Parent = Application.Current;
                    await page.RunPhaseAsync(PopupPhase.Appearing);
                });
            }

            public Task PopAsync(bool animate = true)
            {
                return PopupMainThread.RunAsync(() =>
                {
                    PopupPage top;
                    lock (_stack)
                    {
                        if (_stack.Count == 0)
                        {
                            throw new InvalidOperationException("There is no popup in the PopupStack.");
                        }

                        top = _stack[_stack.Count - 1];
                    }

                    return RemoveAsync(top);
                });
            }

            public Task PopAllAsync(bool animate = true)
            {
                return PopupMainThread.RunAsync(async () =>
                {
                    var pages = PopupStack;
                    if (pages.Count == 0)
                    {
                        throw new InvalidOperationException("There is no popup in the PopupStack.");
                    }

                    for (var i = pages.Count - 1; i >= 0; i--)
                    {
                        await RemoveAsync(pages[i]);
                    }
                });
            }

            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                if (page == null)
                {
                    throw new ArgumentNullException(nameof(page));
                }

                return PopupMainThread.RunAsync(() =>
                {
                    lock (_stack)
                    {
                        if (!_stack.Contains(page))
                        {
                            throw new InvalidOperationException("The page has not been pushed yet or has been removed already.");
                        }
                    }

                    return RemoveAsync(page);
                });
            }

            private async Task RemoveAsync(PopupPage page)
            {
                lock (_stack)
                {
                    if (!_stack.Remove(page))
                    {
                        return;
                    }
                }

                await page.RunPhaseAsync(PopupPhase.Disappearing);
                page.Parent = null;
            }
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    internal static class PopupMainThread
    {
        public static Task RunAsync(Func<Task> action)
        {
            return Device.IsInvokeRequired ? Device.InvokeOnMainThreadAsync(action) : action();
        }
    }
}
