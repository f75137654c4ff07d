/*
 * Declares the driver-side calls of the same backend as a Refit interface, all under the
 * TorrizoDriver route and all carrying the interface-level bearer header. The calls follow a
 * shift: listing cars, beginning and ending it with car inspections, accepting or declining
 * booking requests, announcing arrival, pickup, dropoff and cancellation. They then cover rating,
 * job history, statistics and matching-radius settings. Calls such as ClientPickup and
 * ClientDropoff return the booking or summary view model for the step they complete.
 */
using Rensaria.Services.Abstractions.Models;
using Refit;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Rensaria.Services.Internals
{
    /// <summary>
    /// Only the scheme is declared, so the token has to be attached by the handler or settings the
    /// generated client is created with.
    /// </summary>
    [Headers("Authorization: Bearer")]
    internal interface IDriverApi
    {

        [Get("/api/TorrizoDriver/GetDriverAppVersion")]
        Task<string> GetDriverAppVersion();

        [Get("/api/TorrizoDriver/GetHoursOnline")]
        Task<TimeSpan?> GetHoursOnline(long taskId);

        [Get("/api/TorrizoDriver/GetAvailableShiftCars")]
        Task<List<TorrizoDriverTaskViewModel>> GetAvailableShiftCars();

        /// <summary>
        /// The task id is bound into the route's query string, and the reply is deserialized as a
        /// plain integer.
        /// </summary>
        [Post("/api/TorrizoDriver/BeginShift?torrizoTaskId={torrizoTaskId}")]
        Task<int> BeginShift(int torrizoTaskId);

        [Post("/api/TorrizoDriver/EndShift?torrizoTaskId={torrizoTaskId}")]
        Task<EndShiftResponse> EndShift(long torrizoTaskId);

        [Post("/api/TorrizoDriver/UpdateInspection")]
        Task<CarInspectionViewModel> UpdateInspection(CarInspectionBindingModel model);

        /// <summary>
        /// Multipart makes Refit send a multipart/form-data body carrying the StreamPart, while the
        /// inspection id and image tag go in the query string. The reply is the same inspection
        /// view-model type that UpdateInspection returns.
        /// </summary>
        [Post("/api/TorrizoDriver/UploadInspectionImage?carInspectionId={carInspectionId}&imageTag={imageTag}")]
        [Multipart]
        Task<CarInspectionViewModel> UploadInspectionImage(StreamPart data, long carInspectionId, string imageTag);

        /// <summary>
        /// Answers with the EndShiftResponse type that EndShift also returns.
        /// </summary>
        [Post("/api/TorrizoDriver/UpdateAvailability")]
        Task<EndShiftResponse> UpdateAvailability(UpdateAvailabilityBindingModel model);

        /// <summary>
        /// Acceptance sends an AcceptBooking body and returns a string. The decline call below
        /// sends only the id in the query string.
        /// </summary>
        [Put("/api/TorrizoDriver/AcceptBookingRequest")]
        Task<string> AcceptBookingRequest(AcceptBooking data);

        [Put("/api/TorrizoDriver/DeclineBookingRequest?assignedBookingRequestId={assignedBookingRequestId}")]
        Task DeclineBookingRequest(long assignedBookingRequestId);

        [Get("/api/TorrizoDriver/GetAcceptedTorrizoDriverBooking?assignedBookingRequestId={assignedBookingRequestId}")]
        Task<ClientBookingViewModel> GetAcceptedTorrizoDriverBooking(long assignedBookingRequestId);

        [Post("/api/TorrizoDriver/UpdateLastKnownLocation")]
        Task UpdateLastKnownLocation(UpdateLastKnownLocationBindingModel data);

        [Post("/api/TorrizoDriver/ClientPickup")]
        Task<ClientBookingViewModel> ClientPickup(PickupBindingModel model);

        [Post("/api/TorrizoDriver/ClientDropoff")]
        Task<TorrizoDriverBookingSummaryViewModel> ClientDropoff(ClientDropoffBindingModel model);

        [Post("/api/TorrizoDriver/CancelTorrizoBooking")]
        Task CancelTorrizoBooking(CancellationBindingModel model);

        [Post("/api/TorrizoDriver/CancelTorrizoBookingClientNoShow")]
        Task CancelTorrizoBookingClientNoShow(CancellationBindingModel model);

        [Post("/api/TorrizoDriver/InformClientArriving")]
        Task InformClientArriving(ArrivingRideBindingModel model);

        [Post("/api/TorrizoDriver/InformClientArrived")]
        Task InformClientArrived(ArrivedBindingModel model);

        [Get("/api/TorrizoDriver/GetPendingTorrizoDriverBooking")]
        Task<List<ClientBookingViewModel>> GetPendingTorrizoDriverBooking();

        [Put("/api/TorrizoDriver/RateTorrizoBooking")]
        Task RateTorrizoBooking(TorrizoRatingModel rating);

        [Get("/api/TorrizoDriver/GetUpcomingTorrizoDriverBooking")]
        Task<List<ClientBookingViewModel>> GetUpcomingTorrizoDriverBooking();

        [Get("/api/TorrizoDriver/GetJobsHistory")]
        Task<List<HistoryViewModel>> GetJobsHistory(int skipCount, int takeCount);

        [Get("/api/TorrizoDriver/GetJobHistotyDetails")]
        Task<HistoryViewModel> GetJobHistotyDetails(string uid);

        [Post("/api/TorrizoDriver/StartBookLaterRide")]
        Task StartBookLaterRide(StartBookLaterRideBindingModel booking);

        /// <summary>
        /// On a GET, Refit flattens the LatLng object's properties into query parameters instead of
        /// sending a body.
        /// </summary>
        [Get("/api/TorrizoDriver/GetPricingData")]
        Task<PricingDataViewModel> GetPricingData(LatLng currentPosition);

        /// <summary>
        /// Both DateTime bounds are sent as query-string values.
        /// </summary>
        [Get("/api/TorrizoDriver/GetJobsSchedule")]
        Task<List<JobHistoryViewModel>> GetJobsSchedule(DateTime fromDateUtc, DateTime toDateUtc);

        [Get("/api/TorrizoDriver/GetStatistics")]
        Task<StatisticsViewModel> GetStatistics(string weekId);

        [Get("/api/TorrizoDriver/GetTodayStatistics")]
        Task<StatisticsViewModel> GetTodayStatistics();

        [Post("/api/TorrizoDriver/UpdateTorrizoBookingTracking")]
        Task<TorrizoBookingStatus> UpdateTorrizoBookingTracking(UpdateTorrizoBookingTrackingBindingModel model);

        [Post("/api/TorrizoDriver/UploadRideData")]
        Task UploadRideData(UpdateRideDataBindingModel model);


        [Get("/api/TorrizoDriver/GetAvailableJobIssues")]
        Task<List<IssuesViewModel>> GetAvailableJobIssues();

        [Post("/api/TorrizoDriver/ReportJobIssue")]
        Task ReportJobIssue(ReportIssueViewModel issue);

        [Get("/api/TorrizoDriver/GetClientData")]
        Task<ClientDataViewModel> GetClientData(long torrizoBookingId);

        [Post("/api/TorrizoDriver/UpdateClientData")]
        Task UpdateClientData(ClientDataViewModel clientData);

        [Post("/api/TorrizoDriver/UploadTripData")]
        Task UploadTripData(Models.UploadTripDataBindingModel model);

        [Get("/api/TorrizoDriver/GetDriverStatus")]
        Task<List<Models.DriverLocation>> GetDriverStatus();

        [Get("/api/TorrizoDriver/GetUndecidedUpcomingTorrizoDriverBookingRequest")]
        Task<List<UndecidedBookingViewModel>> GetUndecidedUpcomingTorrizoDriverBookingRequest();

        /// <summary>
        /// A bool argument on a POST is not used as the body, so the flag goes in the query string;
        /// GetAssignBookLaterRides reads it back.
        /// </summary>
        [Post("/api/TorrizoDriver/UpdateAssignBookLaterRides")]
        Task UpdateAssignBookLaterRides(bool assignBookLaterRides);

        [Get("/api/TorrizoDriver/GetAssignBookLaterRides")]
        Task<bool> GetAssignBookLaterRides();

        [Get("/api/TorrizoDriver/GetTorrizoDriverSettigs")]
        Task<DriverSettings> GetTorrizoDriverSettigs();

        /// <summary>
        /// Both radius getters return int?, so null is a possible reply. Callers must handle it
        /// before comparing against the value from GetMaximumAllowedMatchingRadius.
        /// </summary>
        [Get("/api/TorrizoDriver/GetMatchingRadius")]
        Task<int?> GetMatchingRadius();

        /// <summary>
        /// As with other value-type arguments on a POST, radius is sent in the query string.
        /// </summary>
        [Post("/api/TorrizoDriver/SetMatchingRadius")]
        Task SetMatchingRadius(int radius);

        [Get("/api/TorrizoDriver/GetMaximumAllowedMatchingRadius")]
        Task<int?> GetMaximumAllowedMatchingRadius();
    }
}
