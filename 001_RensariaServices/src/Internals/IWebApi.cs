/*
 * Reads the cars available for transfers and the app configuration. Authorization is declared per
 * method here, so only the authorized configuration call sends the bearer header.
 */
using Rensaria.Services.Abstractions.Models;
using Newtonsoft.Json;
using Refit;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Rensaria.Services.Internals
{
    internal interface IWebApi
    {
        /// <summary>
        /// Obsolete makes the compiler warn every caller and point them to the V2 call, which
        /// returns one wrapping view model instead of a list.
        /// </summary>
        [Obsolete("Please use GetTransferServiceAvailableCarsV2")]
        [Get("/api/Web/GetTransferServiceAvailableCars")]
        Task<List<CarViewModelForTransfer>> GetTransferServiceAvailableCars(GetTransferServiceAvailableCarsBindingModel model);
        [Get("/api/v2/Web/GetTransferServiceAvailableCars")]
        Task<GetTransferServiceAvailableCarsViewModel> GetTransferServiceAvailableCarsV2(GetTransferServiceAvailableCarsBindingModel model);
        [Get("/api/AdminDashboard/GetAppConfiguration")]
        Task<AppConfigurationModelUnAuthorized> GetAppConfigurationUnAuthorized();
        [Get("/api/AdminDashboard/GetAppConfigurationAuthorized")]
        [Headers("Authorization: Bearer")]
        Task<AppConfigurationModelAuthorized> GetAppConfigurationAuthorized();
    }

    public enum VerifyRequestReason
    {
        Registration = 0,
        ForgotPassword = 1
    }

    /// <summary>
    /// Numbering starts at 1, so default(TransmissionType) is 0, which matches no named member.
    /// </summary>
    public enum TransmissionType
    {
        Manual = 1,
        Automatic = 2
    }
}
