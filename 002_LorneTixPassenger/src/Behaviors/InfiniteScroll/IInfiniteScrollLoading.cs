/*
 * Declares an event raised around load-more work and a flag that shows whether loading is in
 * progress.
 */
using System;

namespace LorneTix.Passenger.Behaviors.InfiniteScroll
{
    public interface IInfiniteScrollLoading
    {
        event EventHandler<LoadingMoreEventArgs> LoadingMore;

        bool IsLoadingMore { get; }
    }
}
