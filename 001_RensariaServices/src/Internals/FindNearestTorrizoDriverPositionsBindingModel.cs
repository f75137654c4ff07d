/*
 * Pairs a position with a Torrizo category id. The class is internal to this assembly.
 */
using Rensaria.Services.Abstractions.Models;

namespace Rensaria.Services.Internals
{
    internal class FindNearestTorrizoDriverPositionsBindingModel
    {
        public LatLng Position { get; set; }
        public long TorrizoCategoryId { get; set; }
    }
}
