/*
 * Returns a placed order with its code, offer, status, two dates, address, payment method, item
 * lines and price parts.
 */
using System;
using System.Collections.Generic;

namespace Rensaria.Services.Abstractions.Models
{
    public class OfferOrderViewModel
    {
        public long Id { get; set; }
        public string Code { get; set; }
        public OfferViewModel Offer { get; set; }
        public OfferOrderStatus OrderStatus { get; set; }
        public DateTime DatePurchased { get; set; }
        /// <summary>
        /// DateOfOrder here matches the DateOfOrder sent in OfferOrderBindingModel, while
        /// DatePurchased is stored separately.
        /// </summary>
        public DateTime DateOfOrder { get; set; }
        public string Address { get; set; }
        public string PaymentMethod { get; set; }
        public List<OfferOrderDetailWithId> OfferOrderDetails { get; set; }
        /// <summary>
        /// Total amount after deducting optional discount.
        /// </summary>
        public decimal? Price { get; set; }
        /// <summary>
        /// DeliveryPrice and OrderPrice are nullable and kept apart from Price, and this model does
        /// not compute Price from them.
        /// </summary>
        public decimal? DeliveryPrice { get; set; }
        public decimal? OrderPrice { get; set; }
        public string StripeCardId { get; set; }
        public string RideStatus { get; set; }
    }
}
