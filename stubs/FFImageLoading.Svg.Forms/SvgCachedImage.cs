// Stand-in for FFImageLoading.Svg.Forms: SvgCachedImage, a CachedImage whose source is an SVG
// document, drawn at the requested size.
using System;
using System.IO;
using FFImageLoading.Forms;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
        protected override SKBitmap Decode(byte[] data, Size requestedSize)
        {
            var svg = new SKSvg();
            using (var stream = new MemoryStream(data))
            {
                svg.Load(stream);
            }

            var picture = svg.Picture ?? throw new FormatException("The data is no SVG image.");
            var bounds = picture.CullRect;
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                throw new FormatException("The SVG image is empty.");
            }

            var scaleX = requestedSize.Width > 0 ? requestedSize.Width / bounds.Width : double.MaxValue;
            var scaleY = requestedSize.Height > 0 ? requestedSize.Height / bounds.Height : double.MaxValue;
            var scale = (float)Math.Min(scaleX, scaleY);
            if (scale == float.MaxValue)
            {
                scale = 1;
            }

            var bitmap = new SKBitmap(Math.Max(1, (int)Math.Round(bounds.Width * scale)), Math.Max(1, (int)Math.Round(bounds.Height * scale)));
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.Transparent);
                canvas.Scale(scale);
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.DrawPicture(picture);
            }

            return bitmap;
        }
    }
}
