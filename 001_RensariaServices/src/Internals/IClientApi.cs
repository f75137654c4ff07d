/*
 * Declares the rider-side calls of the backend as a Refit interface. Refit generates the
 * implementation, turning each attribute's verb and route into an HTTP request and deserializing
 * the JSON reply into the declared return type. Calls cover booking requests and bookings,
 * cancellation fees, history paging, favourite addresses, promo codes, payments and location
 * updates. No call here depends on another, so any ordering, such as reading a fee before
 * cancelling, is up to callers.
 */
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Models;
using Newtonsoft.Json;
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Rensaria.Services.Internals
{
    /// <summary>
    /// The attribute gives only the scheme word, so the access token itself has to be supplied by
    /// the handler or settings the client is built with; every method below inherits this header.
    /// </summary>
    [Headers("Authorization: Bearer")]
    internal interface IClientApi
    {
        [Get("/api/Client/GetCarServiceFamilies")]
        Task<List<CarServiceFamilyViewModel>> GetCarServiceFamilies();

        [Get("/api/Client/GetClientStatus")]
        Task<ClientStatusViewModel> GetClientStatus();

        [Get("/api/Client/GetTorrizoBookingRequestStatus")]
        Task<BookingRequestStatusViewModel> GetTorrizoBookingRequestStatus(long bookingRequestId);

        /// <summary>
        /// userId defaults to null, so callers may omit it; neither argument appears in the route,
        /// so Refit sends both as query-string values.
        /// </summary>
        [Get("/api/Client/GetTorrizoBookingStatus")]
        Task<TorrizoDriverBookingStatusViewModel> GetTorrizoBookingStatus(long bookingId, string userId = null);

        [Put("/api/Client/RateTorrizoBooking")]
        Task RateTorrizoBooking(TorrizoBookingRatingBindingModel model);

        [Post("/api/Client/FindNearestTorrizoDriverPositions")]
        Task<List<TorrizoDriverInfoViewModel>> FindNearestTorrizoDriverPositions(FindNearestTorrizoDriverPositionsBindingModel model);

        [Post("/api/Client/AddTorrizoDriverBookingRequest")]
        Task<TorrizoDriverBookingRequestForClientViewModel> AddTorrizoDriverBookingRequest(TorrizoDriverBookingRequestForClientBindingModel model);

        [Put("/api/Client/UpdateBookingPaymentMethod")]
        Task<UpcomingBookingRequestViewModel> UpdateBookingPaymentMethod(UpdateBookingRequestPaymentMethod model);

        [Post("/api/Client/UpdateDroffLocationByBookingId")]
        Task UpdateDroffLocationByBookingId(UpdateDroffLocationByBookingIdBindingModel model);

        /// <summary>
        /// Refit does not take a value-type argument as the body of a POST, so bookingId is sent in
        /// the query string and the request carries no body.
        /// </summary>
        [Post("/api/Client/AcceptTorrizoCategoryPromotion")]
        Task AcceptTorrizoCategoryPromotion(long bookingId);

        [Post("/api/Client/CancelTorrizoBooking")]
        Task CancelTorrizoBooking(long bookingId);

        [Get("/api/Client/GetCancelTorrizoBookingFee")]
        Task<CancellationFeeViewModel> GetCancelTorrizoBookingFee(long bookingId);

        [Post("/api/Client/CancelTorrizoBookingRequest")]
        Task CancelTorrizoBookingRequest(long bookingRequestId);

        /// <summary>
        /// Here the id is written into the route template, while GetCancelTorrizoBookingFee relies
        /// on Refit appending its unbound bookingId; both end up as query-string parameters.
        /// </summary>
        [Get("/api/Client/GetCancellationFees?transferBookingRequestId={transferBookingRequestId}")]
        Task<CancellationFeeViewModel> GetCancellationFees(long transferBookingRequestId);

        [Post("/api/Client/CancelTransferBookingRequest")]
        Task CancelTransferBookingRequest(long transferBookingRequestId);

        [Get("/api/Client/GetLastDropoffLocations")]
        Task<List<TorrizoLocationViewModel>> GetLastDropoffLocations();

        /// <summary>
        /// The paging values are sent as query parameters, for example skipCount 20 and takeCount
        /// 10 become ?skipCount=20&amp;takeCount=10; the server decides which rows they select.
        /// </summary>
        [Get("/api/Client/GetTorrizoBookingHistory")]
        Task<List<TorrizoBookingViewModel>> GetTorrizoBookingHistory(int skipCount, int takeCount);

        [Get("/api/Client/GetTorrizoBookingRecentHistory")]
        Task<List<TorrizoBookingViewModel>> GetTorrizoBookingRecentHistory(int skipCount, int takeCount);

        [Get("/api/Client/GetUpcomingBookingRequests")]
        Task<List<UpcomingBookingRequestViewModel>> GetUpcomingBookingRequests(int skipCount, int takeCount);

        [Post("/api/Client/CreateFavoriteAddress")]
        Task<FavoriteAddressViewModel> CreateFavoriteAddress(FavoriteAddressBindingModel model);

        /// <summary>
        /// Takes the same view-model type that CreateFavoriteAddress returns, so a created address
        /// can be edited and posted back as is.
        /// </summary>
        [Post("/api/Client/UpdateFavoriteAddress")]
        Task UpdateFavoriteAddress(FavoriteAddressViewModel model);

        [Post("/api/Client/RemoveFavoriteAddress?id={id}")]
        Task RemoveFavoriteAddress(long id);

        [Get("/api/Client/GetFavoriteAddresses")]
        Task<List<FavoriteAddressViewModel>> GetFavoriteAddresses();

        [Get("/api/Client/GetClientPromoCode")]
        Task<ClientPromoCodeViewModel> GetClientPromoCode();

        [Get("/api/Client/IsValidPromoCode")]
        Task<bool> IsValidPromoCode(string code);

        [Post("/api/Client/RedeemPromoCode?code={code}")]
        Task RedeemPromoCode(string code);

        [Post("/api/Client/RetryPayment")]
        Task RetryPayment(RetryPaymentBindingModel model);

        [Post("/api/Client/UpdateLastKnownLocation")]
        Task UpdateLastKnownLocation(UpdateLastKnownLocationBindingModel model);

        [Post("/api/Client/UpdateBookingRequestNotes")]
        Task UpdateBookingRequestNotes(UpdateBookingRequestNotesModel model);

        /// <summary>
        /// LatLng is a complex type on a POST, so Refit serializes it as the JSON body rather than
        /// the query string.
        /// </summary>
        [Post("/api/Client/GetWellKnownLocations")]
        Task<List<WellKnownLocationViewModel>> GetWellKnownLocations(LatLng position);

        [Post("/api/Client/AddBoatBookingRequest")]
        Task AddBoatBookingRequest(BoatBookingRequestBindingModel model);
    }
}
