// Stand-in for Prism.Forms: Prism.Navigation.Xaml GoBackExtension, a command that goes back from the owning page.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Prism.Navigation.Xaml
{
    public class GoBackExtension : IMarkupExtension<ICommand>
    {
        public ICommand ProvideValue(IServiceProvider serviceProvider)
        {
            var target = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            var element = target?.TargetObject as Element;
            var parents = target?.GetType().GetInterfaces().FirstOrDefault(i => i.Name == "IProvideParentValues")?
                .GetProperty("ParentObjects")?.GetValue(target) as IEnumerable<object>;
            var parentPages = parents?.OfType<Page>().ToList() ?? new List<Page>();
            var busy = false;
            Command command = null;
            // Ignores any command parameter, so no navigation parameters go back, and no Animated
            // or UseModalNavigation setting exists; Prism's GoBackExtension supports both.
            command = new Command(async () =>
            {
                busy = true;
                command.ChangeCanExecute();
                try
                {
                    var page = OwningPage(element) ?? parentPages.FirstOrDefault()
                        ?? throw new InvalidOperationException("GoBack: no page owns the target element.");
                    var result = await PageNavigationService.For(page).GoBackAsync();
                    if (!result.Success)
                    {
                        Trace.TraceError($"GoBack failed: {result.Exception}");
                    }
                }
                catch (Exception exception)
                {
                    Trace.TraceError($"GoBack failed: {exception}");
                }
                finally
                {
                    busy = false;
                    command.ChangeCanExecute();
                }
            }, () => !busy);
            return command;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }

        private static Page OwningPage(Element element)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is Page page)
                {
                    return page;
                }
            }

            return null;
        }
    }
}
