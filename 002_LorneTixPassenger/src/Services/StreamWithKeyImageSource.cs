/*
 * Gives stream images a caller-set key, which CacheKeyFactory hands to the image loader as the
 * cache key; other image sources get a null key.
 */
using Xamarin.Forms;
using FFImageLoading.Forms;

namespace LorneTix.Passenger.Services
{
    public class StreamWithKeyImageSource : StreamImageSource
    {
        public string Key { get; set; }
    }

    public class CacheKeyFactory : ICacheKeyFactory
    {
        public string GetKey(ImageSource imageSource, object bindingContext)
        {
            return (imageSource as StreamWithKeyImageSource)?.Key;
        }
    }
}
