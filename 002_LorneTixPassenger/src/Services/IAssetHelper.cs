/*
 * Declares loading a SkiaSharp typeface from an asset font and collecting bitmap assets under a
 * root path.
 */
using SkiaSharp;

namespace LorneTix.Passenger.Services
{
    public interface IAssetHelper
    {
        SKTypeface GetSkiaTypefaceFromAssetFont(string assetName);
        BitmapAsset[] GetSkBitmaps(string rootPath);
    }

}
