/*
 * Shows a trip summary for a ride passed in through navigation, with a static map image sized to
 * the view. Setting either the ride or the image size rebuilds the image source, which happens
 * only once both are known. The map comes from the image disk cache when it is there. Otherwise it
 * is fetched from the helper service, queued for caching and returned from memory.
 */
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using Rensaria.Services.Abstractions;
using FFImageLoading;
using Prism.Navigation;
using Prism.Services;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LorneTix.Passenger.ViewModels
{
    public class ReceiptPageViewModel : ViewModelBase
    {
        private Size? _tripImageSize;
        /// <summary>
        /// This is set from outside the class, and each change rebuilds the map image source for
        /// the new pixel size.
        /// </summary>
        internal Size? TripImageSize
        {
            get => _tripImageSize;
            set => SetProperty(ref _tripImageSize, value, UpdateTripImageSource);
        }

        private MyRideModel _model;
        private ImageSource _tripImageSource;
        private readonly IHelperService _helperService;

        public ImageSource TripImageSource
        {
            get => _tripImageSource;
            set => SetProperty(ref _tripImageSource, value);
        }
        public MyRideModel Model
        {
            get => _model;
            set => SetProperty(ref _model, value, UpdateTripImageSource);
        }

        public ReceiptPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ISettingsService settingsService, IHelperService helperService) : base(navigationService, pageDialogService, settingsService)
        {
            _helperService = helperService;
            Title = "Trip Summary";
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The ride model is required; navigating here without it throws.
            if (!parameters.ContainsNamedKey<MyRideModel>())
                throw new ArgumentNullException(nameof(MyRideModel));

            Model = parameters.GetNamedValue<MyRideModel>();
        }

        private void UpdateTripImageSource()
        {
            if (Model == null || !TripImageSize.HasValue) return;

            // The cache key ties the image to the ride and its whole-pixel size. Ride 42 at 320.7
            // by 200.4 gives "Id-42-320x200-final.png", so a different size fetches a new image.
            var key = $"Id-{Model.Id}-{(int) TripImageSize.Value.Width}x{(int) TripImageSize.Value.Height}-final.png";
            var id = Model.Id;
            var size = TripImageSize.Value;


            TripImageSource = new StreamWithKeyImageSource
            {
                Key = key,
                Stream = async (token) =>
                {
                    // The ride and size are those of the key, read when the source is built.
                    return await GetStaticMapAsync(token, key, id, size);
                }
            };
        }

        /// <summary>
        /// Looks up the key in the disk cache first. On a miss, it downloads the map bytes for the
        /// ride and size, queues them to be saved under the same key for 90 days, and returns them
        /// as a memory stream.
        /// </summary>
        private async Task<Stream> GetStaticMapAsync(CancellationToken token, string key, long id, Size size)
        {
            Stream stream;
            if (await ImageService.Instance.Config.DiskCache.ExistsAsync(key))
                stream = await ImageService.Instance.Config.DiskCache.TryGetStreamAsync(key);
            else
            {
                var byteArray = await _helperService.GetStaticMapForRide(id, (int) size.Width, (int) size.Height, true);
                await ImageService.Instance.Config.DiskCache.AddToSavingQueueIfNotExistsAsync(key, byteArray, TimeSpan.FromDays(90));
                stream = new MemoryStream(byteArray);
            }

            return stream;
        }
    }
}
