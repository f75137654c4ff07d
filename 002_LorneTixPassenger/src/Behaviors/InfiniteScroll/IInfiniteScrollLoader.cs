/*
 * Declares an asynchronous load-more operation and a flag that reports whether loading more is
 * possible.
 */
using System.Threading.Tasks;

namespace LorneTix.Passenger.Behaviors.InfiniteScroll
{
    public interface IInfiniteScrollLoader
    {
        Task LoadMoreAsync();

        bool CanLoadMore { get; }
    }
}
