/*
 * Loads SkiaSharp resources for the shared code. Fonts are read from the app's assets into memory
 * and turned into a typeface. Car-class bitmaps are decoded from files under a caller-supplied
 * folder.
 */
using System;
using System.IO;
using LorneTix.Passenger.Services;
using Android.Content;
using Android.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Android;
using IAssetHelper = LorneTix.Passenger.Services.IAssetHelper;

namespace LorneTix.Passenger.Droid.Services
{
    public class AssetHelper : IAssetHelper
    {
        /// <summary>
        /// Context that supplies the asset manager.
        /// </summary>
        private readonly ContextWrapper _ctx;
        
        public AssetHelper (ContextWrapper ctx) {
            _ctx = ctx;
        }
        public SKTypeface GetSkiaTypefaceFromAssetFont(string assetName)
        {
            using (var s = _ctx.Assets.Open(assetName)) {
                var ms = new MemoryStream ();
                // CopyTo leaves the memory stream positioned at its end.
                s.CopyTo (ms);
                ms.Flush ();
                // Rewinding to the start is needed; without it FromStream would find no data to
                // read.
                ms.Position = 0;
                return SKTypeface.FromStream (ms);
            }
        }

        /// <summary>
        /// Returns six entries in a fixed order, each decoded eagerly. Name is the bare file name,
        /// while the path joins it to rootPath. For example, rootPath "/cache/cars" reads
        /// "/cache/cars/carclass_econ.png" for the first entry.
        /// </summary>
        public BitmapAsset[] GetSkBitmaps(string rootPath)
        {
            return new[] {
                new BitmapAsset
                {
                    Name = "carclass_econ.png",
                    Bitmap = LoadSKBitmap (Path.Combine (rootPath, "carclass_econ.png"))
                },
                new BitmapAsset
                {
                    Name = "carclass_luxury.png",
                    Bitmap = LoadSKBitmap (Path.Combine (rootPath, "carclass_luxury.png"))
                },
                new BitmapAsset
                {
                    Name = "carclass_suv.png",
                    Bitmap = LoadSKBitmap (Path.Combine (rootPath, "carclass_suv.png"))
                },
                new BitmapAsset
                {
                    Name = "carclass_van.png",
                    Bitmap = LoadSKBitmap (Path.Combine (rootPath, "carclass_van.png"))
                },
                new BitmapAsset
                {
                    Name = "carclass_boat.png",
                    Bitmap = LoadSKBitmap (Path.Combine (rootPath, "carclass_boat.png"))
                },
                new BitmapAsset
                {
                    Name = "carclass_taxi.png",
                    Bitmap = LoadSKBitmap (Path.Combine (rootPath, "carclass_taxi.png"))
                }
            };
        }
        
        /// <summary>
        /// Decodes an Android drawable resource by id with BitmapFactory and converts it to an
        /// SKImage and then an SKBitmap. The Android bitmap is disposed after conversion.
        /// </summary>
        private SKBitmap LoadSKBitmap (int id) {
            using (var bmp = BitmapFactory.DecodeResource (global::Android.App.Application.Context.Resources, id)) {
                return SKBitmap.FromImage (bmp.ToSKImage ());
            }
        }
        
        /// <summary>
        /// Decodes an image file directly with SkiaSharp; the file stream is closed once decoding
        /// returns.
        /// </summary>
        private SKBitmap LoadSKBitmap (string path) {
            using (var str = new SKFileStream (path)) {
                return SKBitmap.Decode (str);
            }
        }
    }
}
