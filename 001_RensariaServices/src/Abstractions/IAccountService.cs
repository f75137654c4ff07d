/*
 * Declares the asynchronous account operations a client calls on its backend: reading and editing
 * the profile, uploading a photo, password and phone-number flows, a multi-step registration, and
 * card and PayPal payment setup. Registration runs as a chain. CheckAndInitiateRegistration
 * returns a ClientRegistrationBindingModel, VerifyCode takes that model and returns one, and
 * ClientRegistrationEnd takes the model to finish. Callers therefore carry the same model from one
 * step to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Rensaria.Services.Abstractions.Models;

namespace Rensaria.Services.Abstractions
{
    public interface IAccountService
    {
        /// <summary>
        /// Callers that leave out useLocal get true.
        /// </summary>
        Task<UserProfileViewModel> GetUserProfile(bool useLocal = true);
        Task<string> UpdateProfile(UpdateProfileViewModel model);
        Task<string> UploadProfilePhoto(Stream stream, string filename);
        /// <summary>
        /// Members marked Obsolete still compile, but each call site raises a compiler warning.
        /// </summary>
        [Obsolete]
        Task<string> SmsForgotPassword(string emailOrPhoneNumber);
        [Obsolete]
        Task SmsResetPassword(Rensaria.Services.Internals.ResetPasswordBindingModel model);
        [Obsolete]
        Task<string> SmsResendForgotPasswordCode(Rensaria.Services.Internals.SmsResendForgotPasswordCodeBindingModel model);
        [Obsolete]
        Task<string> ResendPhoneNumberConfirmation(string requestId);
        [Obsolete]
        Task ConfirmPhoneNumber(Rensaria.Services.Internals.ConfirmPhoneNumberBindingModel model);
        Task ChangePassword(Rensaria.Services.Internals.ChangePasswordBindingModel model);
        Task<Rensaria.Services.Internals.VerifyRequestViewModel> VerifyRequest(Rensaria.Services.Internals.VerifyRequestBindingModel model);
        Task VerifyCheck(Rensaria.Services.Internals.VerifyCheckBindingModel model);
        Task<Rensaria.Services.Internals.ClientRegistrationBindingModel> CheckAndInitiateRegistration(string countryCode, string phoneNumber);
        Task<Rensaria.Services.Internals.ClientRegistrationBindingModel> VerifyCode(Rensaria.Services.Internals.ClientRegistrationBindingModel model);
        Task ClientRegistrationEnd(Rensaria.Services.Internals.ClientRegistrationBindingModel model);
        Task<string> GetPublishableApiKey();
        Task<List<CardViewModel>> GetCards();
        Task<List<PaymentMethodViewModel>> GetPaymentMethods();
        /// <summary>
        /// AddCard takes a token id string rather than raw card data, and returns the resulting
        /// CardViewModel.
        /// </summary>
        Task<CardViewModel> AddCard(string stripeTokenId);
        Task UpdateDefaultCard(string cardId);
        Task<PayPalInfoViewModel> SetPayPalToken(string authorizationCode);
        Task<string> GetPayPalUserInfo();
        /// <summary>
        /// ChangePhoneNumberRequest and ChangePhoneNumber take the same
        /// ChangePhoneNumberBindingModel, but only the request form returns a string.
        /// </summary>
        Task<string> ChangePhoneNumberRequest(Rensaria.Services.Internals.ChangePhoneNumberBindingModel model);
        Task ChangePhoneNumber(Rensaria.Services.Internals.ChangePhoneNumberBindingModel model);
    }
}
