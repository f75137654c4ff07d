// Stand-in for FFImageLoading's core: ImageService (loading from files, URLs, streams and embedded
// resources, memory cache, invalidation), its configuration with a persistent disk cache kept in
// the device's cache folder, CacheType and ITransformation.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Config;
using FFImageLoading.Forms;
using SkiaSharp;
using Xamarin.Forms;

namespace FFImageLoading
{
    public class ImageService
    {
        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly ConcurrentDictionary<string, byte[]> _memory = new ConcurrentDictionary<string, byte[]>();

        public static ImageService Instance { get; } = new ImageService();

        public Configuration Config { get; } = new Configuration();

        /// <summary>Drops the entries cached under <paramref name="key"/> (a URL, file or resource name).</summary>
        public async Task InvalidateCacheEntryAsync(string key, CacheType cacheType)
        {
            // Unlike FFImageLoading, whose method also takes a removeSimilar flag, this stub
            // always drops every memory key that equals key or starts with key followed by "|".
            // The disk cache is only asked to remove the exact key.
            if (cacheType == CacheType.Memory || cacheType == CacheType.All)
            {
                foreach (var entry in _memory.Keys.Where(k => k == key || k.StartsWith(key + "|", StringComparison.Ordinal)))
                {
                    _memory.TryRemove(entry, out _);
                }
            }

            if (cacheType == CacheType.Disk || cacheType == CacheType.All)
            {
                await Config.DiskCache.RemoveAsync(key);
            }
        }

        internal static string DefaultKey(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.OriginalString;
                case EmbeddedResourceImageSource resource:
                    return "resource://" + resource.ResourceName;
                default:
                    return null;
            }
        }

        internal bool TryGetFromMemory(string key, out byte[] data)
        {
            return _memory.TryGetValue(key, out data);
        }

        internal void AddToMemory(string key, byte[] data)
        {
            // Past 500 entries this stub empties the whole memory cache at once, whereas
            // FFImageLoading evicts least recently used images against a size limit.
            if (_memory.Count > 500)
            {
                _memory.Clear();
            }

            _memory[key] = data;
        }

        internal async Task<byte[]> LoadBytesAsync(ImageSource source, CacheType? cacheType, CancellationToken token)
        {
            switch (source)
            {
                case FileImageSource file:
                    return await File.ReadAllBytesAsync(FindFile(file.File), token);
                case UriImageSource uri:
                    return await LoadUriAsync(uri, cacheType, token);
                case StreamImageSource stream:
                    using (var data = await stream.Stream(token) ?? throw new InvalidDataException("The image stream is null."))
                    using (var buffer = new MemoryStream())
                    {
                        await data.CopyToAsync(buffer, token);
                        return buffer.ToArray();
                    }
                case EmbeddedResourceImageSource resource:
                    return ReadResource(resource.Assembly, resource.ResourceName);
                default:
                    throw new NotSupportedException("Unsupported image source " + source?.GetType().Name);
            }
        }

        private async Task<byte[]> LoadUriAsync(UriImageSource source, CacheType? cacheType, CancellationToken token)
        {
            var uri = source.Uri ?? throw new InvalidDataException("The image URI is null.");
            if (uri.Scheme == "resource")
            {
                var name = uri.OriginalString.Substring("resource://".Length).TrimEnd('/');
                var assembly = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !a.IsDynamic && name.StartsWith(a.GetName().Name + ".", StringComparison.Ordinal))
                    .OrderByDescending(a => a.GetName().Name.Length)
                    .FirstOrDefault(a => a.GetManifestResourceInfo(name) != null);
                return ReadResource(assembly ?? throw new FileNotFoundException("No assembly has the resource " + name), name);
            }

            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                throw new NotSupportedException("Unsupported image URI " + uri);
            }

            var key = uri.OriginalString;
            var useDisk = source.CachingEnabled && cacheType != CacheType.Memory && cacheType != CacheType.None;
            if (useDisk && await Config.DiskCache.ExistsAsync(key))
            {
                using (var cached = await Config.DiskCache.TryGetStreamAsync(key))
                using (var buffer = new MemoryStream())
                {
                    if (cached != null)
                    {
                        await cached.CopyToAsync(buffer, token);
                        return buffer.ToArray();
                    }
                }
            }

            using (var response = await _http.GetAsync(uri, token))
            {
                response.EnsureSuccessStatusCode();
                var data = await response.Content.ReadAsByteArrayAsync(token);
                if (useDisk)
                {
                    await Config.DiskCache.AddToSavingQueueIfNotExistsAsync(key, data, source.CacheValidity);
                }

                return data;
            }
        }

        /// <summary>
        /// An existing path (or file: URI) as it is; a bare name is looked up in the app's drawable
        /// folders, Resources/drawable* beside the app.
        /// </summary>
        private static string FindFile(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new FileNotFoundException("The image file name is empty.");
            }

            if (name.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                name = new Uri(name).LocalPath;
            }

            if (Path.IsPathRooted(name))
            {
                return File.Exists(name) ? name : throw new FileNotFoundException("No image file " + name, name);
            }

            var resources = Path.Combine(AppContext.BaseDirectory, "Resources");
            var found = Directory.Exists(resources)
                ? Directory.GetDirectories(resources, "drawable*").OrderBy(d => d.Length)
                    .Select(d => Path.Combine(d, name)).FirstOrDefault(File.Exists)
                : null;
            return found ?? throw new FileNotFoundException("No drawable " + name, name);
        }

        private static byte[] ReadResource(Assembly assembly, string name)
        {
            using (var stream = assembly.GetManifestResourceStream(name) ?? throw new FileNotFoundException("No embedded resource " + name, name))
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }
    }
}

namespace FFImageLoading.Config
{
    public class Configuration
    {
        public DiskImageCache DiskCache { get; } = new DiskImageCache();
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All,
        None
    }

    /// <summary>
    /// Files under DEVICE_FOLDER/cache/ffimages, one per key, named by the key's hash; a file's
    /// last-write time is the moment it expires.
    /// </summary>
    public class DiskImageCache
    {
        public Task<bool> ExistsAsync(string key)
        {
            return Task.FromResult(Find(key) != null);
        }

        public Task<Stream> TryGetStreamAsync(string key)
        {
            Stream stream = null;
            var path = Find(key);
            try
            {
                stream = path == null ? null : new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            }
            catch (IOException)
            {
            }

            return Task.FromResult(stream);
        }

        public async Task AddToSavingQueueIfNotExistsAsync(string key, byte[] bytes, TimeSpan duration)
        {
            if (Find(key) != null)
            {
                return;
            }

            var path = PathOf(key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
            await File.WriteAllBytesAsync(temp, bytes);
            File.SetLastWriteTimeUtc(temp, DateTime.UtcNow + duration);
            File.Move(temp, path, true);
        }

        internal Task RemoveAsync(string key)
        {
            var path = PathOf(key);
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            return Task.CompletedTask;
        }

        private static string Find(string key)
        {
            var path = PathOf(key);
            if (!File.Exists(path))
            {
                return null;
            }

            if (File.GetLastWriteTimeUtc(path) > DateTime.UtcNow)
            {
                return path;
            }

            try
            {
                File.Delete(path);
            }
            catch (IOException)
            {
            }

            return null;
        }

        private static string PathOf(string key)
        {
            var device = Environment.GetEnvironmentVariable("DEVICE_FOLDER");
            if (string.IsNullOrEmpty(device))
            {
                device = Path.Combine(Path.GetTempPath(), "lornetix-device");
            }

            var name = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key ?? string.Empty)));
            return Path.Combine(device, "cache", "ffimages", name);
        }
    }
}

namespace FFImageLoading.Work
{
    /// <summary>A change made to every decoded image, e.g. a crop; Key tells cached results apart.</summary>
    public interface ITransformation
    {
        string Key { get; }

        SKBitmap Transform(SKBitmap source);
    }
}
