// Stand-in for Plugin.Media: the device has no camera, and its photo gallery offers the picture at
// DEVICE_PHOTO (unset: the user cancels the picker).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public class PickMediaOptions
    {
    }

    public class StoreCameraMediaOptions
    {
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        Task<bool> Initialize();

        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }

    public sealed class MediaFile : IDisposable
    {
        private bool _disposed;

        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(MediaFile));
            }

            return File.OpenRead(Path);
        }

        public void Dispose()
        {
            _disposed = true;
        }
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new DeviceMedia();

        private sealed class DeviceMedia : IMedia
        {
            /// <summary>
            /// Always false here, whatever the device has, whereas Plugin.Media reports the
            /// device's real camera.
            /// </summary>
            public bool IsCameraAvailable => false;

            public bool IsTakePhotoSupported => false;

            public Task<bool> Initialize() => Task.FromResult(true);

            /// <summary>
            /// Reads the path from DEVICE_PHOTO instead of showing a gallery picker; the options
            /// argument is ignored.
            /// </summary>
            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
            {
                var path = Environment.GetEnvironmentVariable("DEVICE_PHOTO");
                if (string.IsNullOrWhiteSpace(path))
                {
                    return Task.FromResult<MediaFile>(null);
                }

                if (!File.Exists(path))
                {
                    throw new FileNotFoundException("The gallery picture is missing.", path);
                }

                return Task.FromResult(new MediaFile(System.IO.Path.GetFullPath(path)));
            }

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                throw new NotSupportedException("No camera available.");
            }
        }
    }
}
