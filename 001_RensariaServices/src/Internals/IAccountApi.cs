/*
 * Declares account endpoints as a Refit interface, where each method maps to one HTTP call on an
 * /api/Account route. Registration, verification and password-reset calls go out without the
 * bearer header, while profile and phone-number changes carry it. The interface has no access
 * modifier, so it is internal to its assembly.
 */
using Rensaria.Services.Abstractions.Models;
using Refit;
using System.Net.Http;
using System.Threading.Tasks;

namespace Rensaria.Services.Internals
{
    interface IAccountApi
    {
        /// <summary>
        /// Because this returns HttpResponseMessage, Refit hands back the raw response without
        /// throwing on an error status, so callers must check the status themselves. Methods with
        /// typed returns throw ApiException instead.
        /// </summary>
        [Post("/api/Account/ClientRegistrationBegin")]
        Task<HttpResponseMessage> ClientRegistrationBegin(ClientRegistrationBindingModel model);

        [Post("/api/Account/ClientRegistrationConfirm")]
        Task<HttpResponseMessage> ClientRegistrationConfirm(ClientRegistrationBindingModel model);

        [Post("/api/Account/ClientRegistrationEnd")]
        Task ClientRegistrationEnd(ClientRegistrationBindingModel model);

        [Post("/api/Account/VerifyRequest")]
        Task<VerifyRequestViewModel> VerifyRequest(VerifyRequestBindingModel model);

        [Post("/api/Account/VerifyCheck")]
        Task VerifyCheck(VerifyCheckBindingModel model);

        [Post("/api/Account/SMSForgotPassword")]
        Task<string> SmsForgotPassword(ForgotPasswordBindingModel model);

        [Post("/api/Account/SMSResetPassword")]
        Task SmsResetPassword(ResetPasswordBindingModel model);

        [Post("/api/Account/SmsResendForgotPasswordCode")]
        Task<string> SmsResendForgotPasswordCode(SmsResendForgotPasswordCodeBindingModel model);

        /// <summary>
        /// The header carries only the Bearer scheme. The token must come from how the Refit client
        /// is set up, for example through its authorization header getter.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Post("/api/Account/ResendPhoneNumberConfirmation")]
        Task<string> ResendPhoneNumberConfirmation(string requestId);

        [Headers("Authorization: Bearer")]
        [Post("/api/Account/ConfirmPhoneNumber")]
        Task ConfirmPhoneNumber(ConfirmPhoneNumberBindingModel model);

        [Headers("Authorization: Bearer")]
        [Get("/api/Account/GetUserProfile")]
        Task<UserProfileViewModel> GetUserProfile();

        [Headers("Authorization: Bearer")]
        [Put("/api/Account/UpdateProfile")]
        Task<HttpResponseMessage> UpdateProfile(UpdateProfileViewModel model);

        /// <summary>
        /// Sends the photo as a multipart body using the fixed boundary string given here.
        /// </summary>
        [Multipart("----MyGreatBoundary")]
        [Headers("Authorization: Bearer")]
        [Post("/api/Account/UploadAvatar")]
        Task<string> UploadProfilePhoto(StreamPart content);

        [Headers("Authorization: Bearer")]
        [Post("/api/Account/ChangePassword")]
        Task ChangePassword(ChangePasswordBindingModel model);

        [Headers("Authorization: Bearer")]
        [Post("/api/Account/ChangePhoneNumberRequest")]
        Task<string> ChangePhoneNumberRequest(ChangePhoneNumberBindingModel model);

        [Headers("Authorization: Bearer")]
        [Post("/api/Account/ChangePhoneNumber")]
        Task ChangePhoneNumber(ChangePhoneNumberBindingModel model);
    }
}
