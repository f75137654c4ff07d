/*
 * Pops one popup or all of them, but only when the popup stack has entries, so calling either with
 * no popup open does nothing.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;

namespace LorneTix.Passenger.Services
{
    public static class PopupNavigationExtensions
    {
        public static async Task SafePopAsync(this IPopupNavigation @this)
        {
            if (@this.PopupStack.Count > 0)
            {
                await @this.PopAsync();
            }
        }

        public static async Task SafePopAllAsync(this IPopupNavigation @this)
        {
            if (@this.PopupStack.Count > 0)
            {
                await @this.PopAllAsync();
            }
        }
    }
}
