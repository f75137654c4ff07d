/*
 * Two shared, separately allocated order instances that stand for empty and error results.
 */
using Rensaria.Services.Abstractions.Models;

namespace LorneTix.Passenger.ViewModels
{
    public static class OfferOrderViewModelEx
    {
        public static readonly OfferOrderViewModel Empty = new OfferOrderViewModel();
        public static readonly OfferOrderViewModel Error = new OfferOrderViewModel();
    }
}
