/*
 * Carries one immutable flag, set only through the constructor, that tells handlers whether
 * loading more is under way.
 */
using System;

namespace LorneTix.Passenger.Behaviors.InfiniteScroll
{
    public class LoadingMoreEventArgs : EventArgs
    {
        public LoadingMoreEventArgs(bool isLoadingMore)
        {
            IsLoadingMore = isLoadingMore;
        }

        public bool IsLoadingMore { get; }
    }
}
