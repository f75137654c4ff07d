/*
 * Declares asynchronous offer operations: listing valid offers and their items, listing past and
 * upcoming orders, placing an order and pricing its delivery.
 */
using Rensaria.Services.Abstractions.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Rensaria.Services.Abstractions
{
    public interface IOfferService
    {
        Task<List<OfferViewModel>> GetAllValidOffers(GetAllValidOffersBindingModel model);

        Task<List<OfferItemViewModel>> GetOfferItemsOfOffer(long offerId);

        Task<List<OfferOrderViewModel>> GetPastOrders();

        Task<List<OfferOrderViewModel>> GetUpcomingOrders();

        /// <summary>
        /// Each Tuple&lt;int, int&gt; in offerOrderDetails has unnamed Item1 and Item2 values.
        /// Callers must keep the same order here and in CalculateDeliveryCost, which takes the same
        /// arguments except notes.
        /// </summary>
        Task<OfferOrderViewModel> CreateOfferOrderFromClientApp(
            long offerId,
            DateTime dateOfOrder,
            TorrizoLocationViewModel dropoffLocation,
            string address,
            List<Tuple<int, int>> offerOrderDetails,
            PaymentMethodExtended paymentInfo,
            string stripeCardId,
            string paymentTransactionId,
            string notes);

        Task<decimal> CalculateDeliveryCost(
            long offerId,
            DateTime dateOfOrder,
            TorrizoLocationViewModel dropoffLocation,
            string address,
            List<Tuple<int, int>> offerOrderDetails,
            PaymentMethodExtended paymentInfo,
            string stripeCardId,
            string paymentTransactionId);
    }
}
