/*
 * Manages a user's stored payment options through the backend: publishable key lookup, card
 * listing, adding, deleting and default selection, and a linked PayPal account.
 */
using Rensaria.Services.Abstractions.Models;
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Rensaria.Services.Internals
{
    [Headers("Authorization: Bearer")]
    internal interface IStripePayment
    {

        [Get("/api/StripePayment/GetPublishableApiKey")]
        Task<string> GetPublishableApiKey();

        [Get("/api/StripePayment/GetCards")]
        Task<List<CardViewModel>> GetCards();

        /// <summary>
        /// cardId is placed in the route's query string, as in DeleteCard.
        /// </summary>
        [Get("/api/StripePayment/GetCard?cardId={cardId}")]
        Task<CardViewModel> GetCard(string cardId);

        [Get("/api/StripePayment/GetPaymentMethods")]
        Task<List<PaymentMethodViewModel>> GetPaymentMethods();

        [Post("/api/StripePayment/AddCard")]
        Task<CardViewModel> AddCard(StripeAddCardBindingModel model);

        [Post("/api/StripePayment/DeleteCard?cardId={cardId}")]
        Task DeleteCard(string cardId);

        [Post("/api/StripePayment/UpdateDefaultCard")]
        Task UpdateDefaultCard(StripeUpdateDefaultCardBindingModel model);

        /// <summary>
        /// A string argument on a POST is not treated as the body, so the authorization code is
        /// sent in the query string.
        /// </summary>
        [Post("/api/StripePayment/SetPayPalRefreshToken")]
        Task<PayPalInfoViewModel> SetPayPalRefreshToken(string authorizationCode);

        [Get("/api/StripePayment/GetPaypalUserInfo")]
        Task<string> GetPayPalUserInfo();

        /// <summary>
        /// The method name differs from its route, which is DeletePaypal.
        /// </summary>
        [Post("/api/StripePayment/DeletePaypal")]
        Task ClearPayPalRefreshToken();
    }
}
