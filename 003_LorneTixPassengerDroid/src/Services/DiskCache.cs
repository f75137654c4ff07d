/*
 * Resolves a folder under the app's cache directory, creates it if it is absent, makes it readable
 * and writable, and returns its absolute path.
 */
using System.IO;
using LorneTix.Passenger.Services;
using Android.Content;
using Java.IO;

namespace LorneTix.Passenger.Droid.Services
{
    public class DiskCache : IDiskCache
    {
        private readonly ContextWrapper _ctx;

        public DiskCache(ContextWrapper ctx)
        {
            _ctx = ctx;
        }

        public string GetOrCreatePath(string cachePath)
        {
            string basePath = _ctx.CacheDir.AbsolutePath;
            string fullPath = Path.Combine(basePath, cachePath);
            var dir = new Java.IO.File(fullPath);
            // Mkdir creates only the last path segment, so a nested name needs existing parents.
            // Its result is ignored, and the path is returned anyway.
            if (!dir.Exists()) dir.Mkdir();
            if(!dir.CanRead()) dir.SetReadable(true, false);
            if(!dir.CanWrite()) dir.SetWritable(true, false);
            return fullPath;
        }
    }
}
