/*
 * Two shared, separately allocated offer instances for empty and error results.
 */
using Rensaria.Services.Abstractions.Models;

namespace LorneTix.Passenger.ViewModels
{
    public static class OfferViewModelEx
    {
        public static readonly OfferViewModel Empty = new OfferViewModel();
        public static readonly OfferViewModel Error = new OfferViewModel();
    }
}
