/*
 * Declares asynchronous helpers for external logging and for static ride maps returned as raw
 * image bytes. It also covers available car services for a trip and app configuration in
 * authorized and unauthorized variants.
 */
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Internals;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Rensaria.Services.Abstractions
{
    public interface IHelperService
    {
        Task LogExternal(string message);

        /// <summary>
        /// The three map calls differ by which id they take. Only this one has no isCompleted flag,
        /// and each takes a width and height for the image.
        /// </summary>
        Task<byte[]> GetStaticMapForRideFromBookingId(
            long bookingId, int width, int height);

        Task<byte[]> GetStaticMapForRide(
            long transferBookingRequestId, int width, int height, bool isCompleted);

        Task<byte[]> GetStaticMapForRideFromBookingRequestId(
            long bookingRequestId, int width, int height, bool isCompleted);

        Task<List<CarViewModelForTransfer>> GetAvailableServices(
            DateTime bookDateTime, TorrizoLocationViewModel pickupLocation, TorrizoLocationViewModel dropoffLocation);

        /// <summary>
        /// V2 adds an isBookLater flag and returns one wrapper object instead of a list of cars.
        /// </summary>
        Task<GetTransferServiceAvailableCarsViewModel> GetAvailableServicesV2(
            DateTime bookDateTime, TorrizoLocationViewModel pickupLocation,
            TorrizoLocationViewModel dropoffLocation, bool isBookLater);

        Task<AppConfigurationModelAuthorized> GetAppConfigurationAuthorized();

        Task<AppConfigurationModelUnAuthorized> GetAppConfigurationUnAuthorized();
    }
}
