/*
 * Lists valid offers and their items, lists past and upcoming orders, and prices or places an
 * order.
 */
using Rensaria.Services.Abstractions.Models;
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Rensaria.Services.Internals
{
    [Headers("Authorization: Bearer")]
    internal interface IOfferApi
    {
        /// <summary>
        /// On a GET, Refit flattens the binding model's properties into the query string instead of
        /// sending a body.
        /// </summary>
        [Get("/api/Offer/GetAllValidOffers")]
        Task<List<OfferViewModel>> GetAllValidOffers(GetAllValidOffersBindingModel model);

        [Get("/api/Offer/GetOfferItemsOfOffer")]
        Task<List<OfferItemViewModel>> GetOfferItemsOfOffer(long offerId);

        [Get("/api/Offer/GetPastOrders")]
        Task<List<OfferOrderViewModel>> GetPastOrders();

        [Get("/api/Offer/GetUpcomingOrders")]
        Task<List<OfferOrderViewModel>> GetUpcomingOrders();

        [Post("/api/Offer/CreateOfferOrderFromClientApp")]
        Task<OfferOrderViewModel> CreateOfferOrderFromClientApp(OfferOrderBindingModel model);

        /// <summary>
        /// Takes the same binding model as CreateOfferOrderFromClientApp, so an order can be priced
        /// from the same data that would place it.
        /// </summary>
        [Post("/api/Offer/CalculateDeliveryCost")]
        Task<decimal> CalculateDeliveryCost(OfferOrderBindingModel model);
    }
}
