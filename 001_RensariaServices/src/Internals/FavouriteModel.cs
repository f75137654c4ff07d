/*
 * Defines a favorite address as sent by the client and as returned. The two classes differ only in
 * the Id that the view model adds.
 */
using Rensaria.Services.Abstractions.Models;

namespace Rensaria.Services.Internals
{
    public class FavoriteAddressBindingModel
    {
        public string PlaceId { get; set; }

        public FavoriteAddressType Type { get; set; }

        public LatLng LatLng { get; set; }

        public string Description { get; set; }

        public string Address { get; set; }
    }

    /// <summary>
    /// Has the same fields as the binding model, plus a numeric Id.
    /// </summary>
    public class FavoriteAddressViewModel
    {
        public long Id { get; set; }

        public string PlaceId { get; set; }

        public FavoriteAddressType Type { get; set; }

        public LatLng LatLng { get; set; }

        public string Description { get; set; }

        public string Address { get; set; }
    }
}
