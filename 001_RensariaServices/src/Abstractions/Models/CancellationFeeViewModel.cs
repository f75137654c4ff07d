/*
 * Holds a cancellation fee; it is nullable, so the fee can be left unset.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class CancellationFeeViewModel
    {
        public decimal? Fee { get; set; }
    }
}
