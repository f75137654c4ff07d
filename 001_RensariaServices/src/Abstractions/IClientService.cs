/*
 * Declares the asynchronous contract for client-side work. It covers listing service families and
 * creating, tracking, repricing and cancelling bookings and booking requests. It also covers
 * rating rides, finding nearby drivers, paging history, and managing favorite addresses, promo
 * codes and payment retries. Every member returns a Task, so callers await each result and see
 * failures through the awaited task.
 */
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Internals;
using Rensaria.Services.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Rensaria.Services.Abstractions
{
    public interface IClientService
    {
        Task<List<CarServiceFamilyViewModel>> GetCarServiceFamilies();

        Task<ClientStatusViewModel> GetClientStatus();

        Task<TorrizoDriverBookingStatusViewModel> GetTorrizoBookingStatus(
            long bookingId, string userId = null);

        Task<TorrizoDriverBookingRequestForClientViewModel> AddTorrizoDriverBookingRequest(
            TorrizoDriverBookingRequestForClientBindingModel model);

        Task<CancellationFeeViewModel> GetCancellationFees(long transferBookingRequestId);

        Task CancelTransferBookingRequest(long bookingId);

        /// <summary>
        /// The nullable result lets an implementation report no fee separately from a fee of zero.
        /// </summary>
        Task<decimal?> GetCancelTorrizoBookingFee(long bookingId);

        Task AcceptTorrizoCategoryPromotion(long bookingId);

        /// <summary>
        /// Booking ids and booking request ids are both plain long values. Passing a booking id to
        /// a request-level method such as CancelTorrizoBookingRequest compiles, but it refers to a
        /// different record.
        /// </summary>
        Task CancelTorrizoBooking(long bookingId);

        Task CancelTorrizoBookingRequest(long bookingRequestId);

        Task RateTorrizoBooking(long bookingId, int rate, bool isPaid = true);

        Task<List<TorrizoDriverInfoViewModel>> FindNearestTorrizoDriverPositions(
            LatLng position, long? torrizoCategoryId = null);

        Task<UpcomingBookingRequestViewModel> UpdateBookingPaymentMethod(
            UpdateBookingRequestPaymentMethod model);

        Task<List<TorrizoLocationViewModel>> GetLastDropoffLocations();

        /// <summary>
        /// Paging works by offset: skipCount 20 with takeCount 10 asks for items 21 to 30, and the
        /// defaults give the first ten.
        /// </summary>
        Task<List<UpcomingBookingRequestViewModel>> GetUpcomingBookingRequests(int skipCount = 0, int takeCount = 10);

        Task<List<TorrizoBookingViewModel>> GetTorrizoBookingHistory(int skipCount = 0, int takeCount = 10);

        Task<FavoriteAddressViewModel> CreateFavoriteAddress(FavoriteAddressBindingModel model);

        Task UpdateFavoriteAddress(FavoriteAddressViewModel model);

        Task<List<FavoriteAddressViewModel>> GetFavoriteAddresses();

        Task<ClientPromoCodeViewModel> GetClientPromoCode();

        Task<bool> IsValidPromoCode(string code);

        Task RedeemPromoCode(string code);

        Task RetryPayment(RetryPaymentBindingModel model);

        Task UpdateLastKnownLocation(UpdateLastKnownLocationBindingModel model);

        Task<BookingRequestStatusViewModel> GetTorrizoBookingRequestStatus(long bookingRequestId);

        Task UpdateDroffLocationByBookingId(UpdateDroffLocationByBookingIdBindingModel model);

        Task UpdateBookingRequestNotes(UpdateBookingRequestNotesModel model);

        Task<List<WellKnownLocationViewModel>> GetWellKnownLocations(LatLng position);

        Task AddBoatBookingRequest(BoatBookingRequestBindingModel model);
    }
}
