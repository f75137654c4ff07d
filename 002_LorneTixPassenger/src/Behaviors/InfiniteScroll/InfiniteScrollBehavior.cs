using System.Collections;
using Xamarin.Forms;

namespace LorneTix.Passenger.Behaviors.InfiniteScroll
{
    /// <summary>
    /// Asks a list's IInfiniteScrollLoader items source for the next page when the last item
    /// appears, or, for a source that is also an IInfiniteScrollDetector, when it says so. Nothing
    /// is asked while IsLoadingMore or the source says it cannot load more.
    /// </summary>
    public class InfiniteScrollBehavior : Behavior<ListView>
    {
        public static readonly BindableProperty IsLoadingMoreProperty =
            BindableProperty.Create(nameof(IsLoadingMore), typeof(bool), typeof(InfiniteScrollBehavior), false);

        private ListView _listView;

        public bool IsLoadingMore
        {
            get => (bool)GetValue(IsLoadingMoreProperty);
            set => SetValue(IsLoadingMoreProperty, value);
        }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            _listView = bindable;
            // Bindings set on the behavior resolve against the list's binding context.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnListViewBindingContextChanged;
            bindable.ItemAppearing += OnItemAppearing;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.ItemAppearing -= OnItemAppearing;
            bindable.BindingContextChanged -= OnListViewBindingContextChanged;
            BindingContext = null;
            _listView = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnListViewBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = _listView.BindingContext;
        }

        private async void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var source = _listView?.ItemsSource;
            if (IsLoadingMore || !(source is IInfiniteScrollLoader loader))
                return;
            if (source is IInfiniteScrollLoading loading && loading.IsLoadingMore)
                return;
            if (!loader.CanLoadMore || !ShouldLoadMore(source, e.Item))
                return;

            await loader.LoadMoreAsync();
        }

        private static bool ShouldLoadMore(IEnumerable source, object item)
        {
            if (source is IInfiniteScrollDetector detector)
                return detector.ShouldLoadMore(item);

            return source is IList list && list.Count > 0 && Equals(list[list.Count - 1], item);
        }
    }
}
