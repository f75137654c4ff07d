/*
 * Pairs a requested category id with a flag saying whether its promotion is active.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class TorrizoCategoryPromotionViewModel
    {
        public long RequestedId { get; set; }

        public bool Active { get; set; }
    }
}
