// Stand-in for SkiaSharp.Extended.Svg: SKSvg, which turns an SVG document into an SKPicture
// (handed on to Svg.Skia).
using System.IO;

namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        private readonly global::Svg.Skia.SKSvg _svg = new global::Svg.Skia.SKSvg();

        public SKPicture Picture => _svg.Picture;

        public SKPicture Load(Stream stream)
        {
            return _svg.Load(stream);
        }
    }
}
