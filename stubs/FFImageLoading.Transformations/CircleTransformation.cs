// Stand-in for FFImageLoading.Transformations: CircleTransformation, which crops an image to the
// largest centred circle.
using FFImageLoading.Work;
using SkiaSharp;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
        public string Key => "CircleTransformation";

        public SKBitmap Transform(SKBitmap source)
        {
            var size = System.Math.Min(source.Width, source.Height);
            var result = new SKBitmap(new SKImageInfo(size, size, SKColorType.Rgba8888, SKAlphaType.Premul));
            using (var canvas = new SKCanvas(result))
            using (var path = new SKPath())
            using (var paint = new SKPaint { IsAntialias = true, FilterQuality = SKFilterQuality.Medium })
            {
                canvas.Clear(SKColors.Transparent);
                path.AddCircle(size / 2f, size / 2f, size / 2f);
                canvas.ClipPath(path, SKClipOperation.Intersect, true);
                var left = (source.Width - size) / 2f;
                var top = (source.Height - size) / 2f;
                canvas.DrawBitmap(source, SKRect.Create(left, top, size, size), SKRect.Create(0, 0, size, size), paint);
            }

            return result;
        }
    }
}
