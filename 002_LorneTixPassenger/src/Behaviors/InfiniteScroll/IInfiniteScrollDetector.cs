/*
 * Declares a per-item check that decides whether more items should be loaded.
 */
namespace LorneTix.Passenger.Behaviors.InfiniteScroll
{
    public interface IInfiniteScrollDetector
    {
        bool ShouldLoadMore(object currentItem);
    }
}
