/*
 * Pairs a SkiaSharp bitmap with a name.
 */
using SkiaSharp;

namespace LorneTix.Passenger.Services
{
    public class BitmapAsset
    {
        public string Name { get; set; }
        public SKBitmap Bitmap { get; set; }
    }
}
