// Stand-in for Rg.Plugins.Popup: PopupPage, the page shown as a modal overlay by PopupNavigation.
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty BackgroundInputTransparentProperty =
            BindableProperty.Create(nameof(BackgroundInputTransparent), typeof(bool), typeof(PopupPage), false);

        public bool CloseWhenBackgroundIsClicked
        {
            get { return (bool)GetValue(CloseWhenBackgroundIsClickedProperty); }
            set { SetValue(CloseWhenBackgroundIsClickedProperty, value); }
        }

        /// <summary>When true, taps on the backdrop reach the page underneath.</summary>
        public bool BackgroundInputTransparent
        {
            get { return (bool)GetValue(BackgroundInputTransparentProperty); }
            set { SetValue(BackgroundInputTransparentProperty, value); }
        }

        /// <summary>
        /// A tap on the backdrop: asks OnBackgroundClicked and removes the popup when it says so.
        /// Returns whether the popup was closed.
        /// </summary>
        public async Task<bool> SendBackgroundClickAsync()
        {
            if (!OnBackgroundClicked() || !PopupNavigation.Instance.PopupStack.Contains(this))
            {
                return false;
            }

            await PopupNavigation.Instance.RemovePageAsync(this);
            return true;
        }

        /// <summary>
        /// The back button while this popup is on top: it stays open when OnBackButtonPressed
        /// returns true, otherwise it is removed. Returns whether the popup was closed.
        /// </summary>
        public async Task<bool> SendBackButtonAsync()
        {
            if (SendBackButtonPressed() || !PopupNavigation.Instance.PopupStack.Contains(this))
            {
                return false;
            }

            await PopupNavigation.Instance.RemovePageAsync(this);
            return true;
        }

        protected override bool OnBackButtonPressed()
        {
            return false;
        }

        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }

        protected virtual void OnAppearingAnimationBegin()
        {
        }

        protected virtual void OnAppearingAnimationEnd()
        {
        }

        protected virtual void OnDisappearingAnimationBegin()
        {
        }

        protected virtual void OnDisappearingAnimationEnd()
        {
        }

        protected virtual Task OnAppearingAnimationBeginAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnAppearingAnimationEndAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnDisappearingAnimationBeginAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnDisappearingAnimationEndAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// No animation runs between these hooks, whereas the library's PopupPage has an Animation
        /// property that it plays when the push or pop asks to animate.
        /// </summary>
        internal async Task RunPhaseAsync(PopupPhase phase)
        {
            if (phase == PopupPhase.Appearing)
            {
                OnAppearingAnimationBegin();
                await OnAppearingAnimationBeginAsync();
                SendAppearing();
                OnAppearingAnimationEnd();
                await OnAppearingAnimationEndAsync();
            }
            else
            {
                OnDisappearingAnimationBegin();
                await OnDisappearingAnimationBeginAsync();
                SendDisappearing();
                OnDisappearingAnimationEnd();
                await OnDisappearingAnimationEndAsync();
            }
        }
    }
}

namespace Rg.Plugins.Popup.Enums
{
    internal enum PopupPhase
    {
        Appearing,
        Disappearing
    }
}
