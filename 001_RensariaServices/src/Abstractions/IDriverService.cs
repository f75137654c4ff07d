/*
 * Declares the asynchronous contract for the driver side. It covers shifts and car inspections,
 * and accepting, declining and serving bookings from pickup to dropoff. It also covers
 * cancellations, ratings, job history and statistics, trip data uploads and matching-radius
 * settings. Every member returns a Task.
 */
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Internals;
using Rensaria.Services.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Rensaria.Services.Abstractions
{
    public interface IDriverService
    {
        Task<string> GetDriverAppVersion();

        Task<TimeSpan?> GetHoursOnline(long taskId);

        /// <summary>
        /// BeginShift takes its task id as int while EndShift takes long, so a long id needs an
        /// explicit cast here and values above int.MaxValue cannot be passed.
        /// </summary>
        Task<int> BeginShift(int torrizoTaskId);

        Task<CarInspectionViewModel> UpdateInspection(CarInspectionBindingModel model);

        /// <summary>
        /// The content type defaults to image/jpeg, so an upload in any other format must pass its
        /// type explicitly; the updated inspection is returned.
        /// </summary>
        Task<CarInspectionViewModel> UploadInspectionImage(long carInspectionId, string imageTag, FileInfo fileInfo, string contentType = "image/jpeg");

        Task<List<TorrizoDriverTaskViewModel>> GetAvailableShiftCars();

        Task<EndShiftResponse> EndShift(long torrizoTaskId);

        Task UpdateAvailability(UpdateAvailabilityBindingModel model);

        Task<string> AcceptBookingRequest(AcceptBooking booking);

        Task DeclineBookingRequest(long assignedBookingRequestId);

        Task<ClientBookingViewModel> GetAcceptedTorrizoDriverBooking(long assignedBookingRequestId);

        Task UpdateLastKnownLocation(UpdateLastKnownLocationBindingModel location);

        Task<ClientBookingViewModel> ClientPickup(PickupBindingModel model);

        Task<TorrizoDriverBookingSummaryViewModel> ClientDropoff(ClientDropoffBindingModel model);

        Task CancelTorrizoBooking(CancellationBindingModel model);

        Task CancelTorrizoBookingClientNoShow(CancellationBindingModel model);

        Task InformClientArriving(ArrivingRideBindingModel model);

        Task InformClientArrived(ArrivedBindingModel model);

        Task<List<ClientBookingViewModel>> GetPendingTorrizoDriverBooking();

        Task UpdateTorrizoBookingTracking(UpdateTorrizoBookingTrackingBindingModel model);

        Task RateTorrizoBooking(TorrizoRatingModel rating);

        Task<List<ClientBookingViewModel>> GetUpcomingTorrizoDriverBooking();

        /// <summary>
        /// Unlike the client history calls, skipCount and takeCount have no defaults here, so every
        /// caller chooses the page.
        /// </summary>
        Task<List<HistoryViewModel>> GetJobsHistory(int skipCount, int takeCount);

        Task<HistoryViewModel> GetJobHistotyDetails(string uid);

        Task StartBookLaterRide(StartBookLaterRideBindingModel booking);

        Task<PricingDataViewModel> GetPricingData(LatLng currentPosition);

        /// <summary>
        /// Both bounds are named as UTC, but the signature does not enforce the DateTime Kind, so
        /// callers must convert before passing them.
        /// </summary>
        Task<List<JobHistoryViewModel>> GetJobsSchedule(DateTime fromDateUtc, DateTime toDateUtc);

        Task<StatisticsViewModel> GetStatistics(string weekId);

        Task<StatisticsViewModel> GetTodayStatistics();

        Task UploadRideData(UpdateRideDataBindingModel model);

        Task<List<IssuesViewModel>> GetAvailableJobIssues();

        Task ReportJobIssue(ReportIssueViewModel issue);

        Task<ClientDataViewModel> GetClientData(long torrizoBookingId);

        Task UpdateClientData(ClientDataViewModel clientData);

        Task UploadTripData(long bookingId, List<TripPosition> positions);

        Task<List<DriverLocation>> GetDriverStatus();

        Task<List<UndecidedBookingViewModel>> GetUndecidedUpcomingTorrizoDriverBookingRequest();

        Task UpdateAssignBookLaterRides(bool assignBookLaterRides);

        Task<bool> GetAssignBookLaterRides();

        Task<DriverSettings> GetTorrizoDriverSettigs();

        /// <summary>
        /// The radius getters return int?, so null is a possible answer. SetMatchingRadius takes a
        /// plain int, and nothing in the signature ties it to the value from
        /// GetMaximumAllowedMatchingRadius.
        /// </summary>
        Task<int?> GetMatchingRadius();

        Task SetMatchingRadius(int radius);

        Task<int?> GetMaximumAllowedMatchingRadius();
    }
}
