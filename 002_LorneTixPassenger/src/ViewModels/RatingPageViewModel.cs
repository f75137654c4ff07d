/*
 * Shows a finished ride's static map and lets the passenger submit a rating for it. The ride
 * arrives as a ClientRatingViewModel navigation parameter. Once both it and TripImageSize are set,
 * UpdateTripImageSource builds an image source that fetches the map from the helper service at
 * that pixel size. Submitting sends the rating for the ride's DriverBookingId and then returns to
 * the root page.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace LorneTix.Passenger.ViewModels
{
	public class RatingPageViewModel : ViewModelBase
	{
		private readonly IClientService _clientService;
		private readonly IHelperService _helperService;
		private int _rating;
		private bool _isImageLoading;
		private ImageSource _tripImageSource;
		private ClientRatingViewModel _clientRatingViewModel;
		private Size? _tripImageSize;

		internal Size? TripImageSize
		{
			get => _tripImageSize; 
			// Model and TripImageSize may be set in either order, because both setters call
			// UpdateTripImageSource, which waits until both are present.
			set => SetProperty(ref _tripImageSize, value, UpdateTripImageSource);
		}

		public ClientRatingViewModel Model
		{
			get => _clientRatingViewModel;
			set => SetProperty(ref _clientRatingViewModel, value, UpdateTripImageSource);
		}

		public int Rating
		{
			get => _rating;
			set => SetProperty(ref _rating, value);
		}

		public ImageSource TripImageSource
		{
			get => _tripImageSource; 
			set => SetProperty(ref _tripImageSource, value);
		}

		public bool IsImageLoading
		{
			get => _isImageLoading;
			set => SetProperty(ref _isImageLoading, value);
		}

		public DelegateCommand SubmitRatingCommand { get; }

		public RatingPageViewModel(
			INavigationService navigationService,
			IPageDialogService pageDialogService,
			ISettingsService settingsService,
			IClientService clientService,
			IHelperService helperService)
			: base(navigationService, pageDialogService, settingsService)
		{
			_clientService = clientService;
			_helperService = helperService;

			// A Rating of 0 means none has been chosen, so submission stays disabled until the
			// user picks a rating.
			SubmitRatingCommand = new DelegateCommand(async () => await SafeExecuteAsync(SubmitRatingAsync), () => !IsBusy && Rating > 0)
				.ObservesProperty(() => IsBusy)
				.ObservesProperty(() => Rating);
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			Model = parameters.GetValue<ClientRatingViewModel>(nameof(ClientRatingViewModel));
			if (Model == null)
			{
				// Throws when the parameter is missing, so the page never runs without a ride to
				// rate.
				throw new ArgumentNullException(nameof(ClientRatingViewModel));
			}
		}

		private async Task SubmitRatingAsync()
		{
			await _clientService.RateTorrizoBooking(_clientRatingViewModel.DriverBookingId, Rating, true);
			await NavigationService.GoBackToRootAsync();

		}

		private void UpdateTripImageSource()
		{
			if (Model == null || TripImageSize == null) return;

			// Sizes are cut to whole pixels, so booking 42 at 320.6x200 gives
			// "Id-42-320x200-final.png" and each booking and size gets its own key. The map is
			// fetched only when the Stream delegate is invoked, and its token is not passed to the
			// helper service.
			TripImageSource = new StreamWithKeyImageSource
			{
				Key = $"Id-{Model.DriverBookingId}-{(int) TripImageSize.Value.Width}x{(int)TripImageSize.Value.Height}-final.png",
				Stream = async token => await GetStaticMapAsync(token, (Size) TripImageSize)
			};
		}

		private async Task<Stream> GetStaticMapAsync(CancellationToken token, Size size)
		{
			// The map data returned by the helper service is wrapped in a new MemoryStream for the
			// image source.
			return new MemoryStream(await _helperService.GetStaticMapForRideFromBookingId(_clientRatingViewModel.DriverBookingId,
				(int)size.Width, (int)size.Height));
		}
	}
}
