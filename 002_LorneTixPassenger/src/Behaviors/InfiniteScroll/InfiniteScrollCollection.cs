using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;

namespace LorneTix.Passenger.Behaviors.InfiniteScroll
{
    /// <summary>
    /// A list that fetches its next page through OnLoadMore and appends it. OnCanLoadMore says
    /// whether more pages exist; a failed load goes to OnError when set and is thrown otherwise;
    /// OnAfterLoadMore runs after every load, failed or not.
    /// </summary>
    public class InfiniteScrollCollection<T> : ObservableCollection<T>, IInfiniteScrollLoader, IInfiniteScrollLoading
    {
        private bool _isLoadingMore;

        public Func<Task<IEnumerable<T>>> OnLoadMore { get; set; }

        public Action<Exception> OnError { get; set; }

        public Func<bool> OnCanLoadMore { get; set; }

        public Action OnAfterLoadMore { get; set; }

        public event EventHandler<LoadingMoreEventArgs> LoadingMore;

        /// <summary>
        /// True without an OnCanLoadMore.
        /// </summary>
        public bool CanLoadMore => OnCanLoadMore?.Invoke() ?? true;

        public bool IsLoadingMore
        {
            get => _isLoadingMore;
            private set
            {
                if (_isLoadingMore == value)
                    return;

                _isLoadingMore = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsLoadingMore)));
                LoadingMore?.Invoke(this, new LoadingMoreEventArgs(value));
            }
        }

        public async Task LoadMoreAsync()
        {
            if (OnLoadMore == null)
                return;

            try
            {
                IsLoadingMore = true;
                var items = await OnLoadMore();
                if (items != null)
                {
                    foreach (var item in items)
                        Add(item);
                }
            }
            catch (Exception exception) when (OnError != null)
            {
                OnError(exception);
            }
            finally
            {
                IsLoadingMore = false;
                OnAfterLoadMore?.Invoke();
            }
        }
    }
}
