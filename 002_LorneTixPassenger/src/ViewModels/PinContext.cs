/*
 * Mutable holder pairing a pin's type with its driver view model.
 */
using Rensaria.Services.Abstractions.Models;

namespace LorneTix.Passenger.ViewModels
{
    public class PinContext
    {
        public PinType Type { get; set; }
        public TorrizoDriverInfoViewModel Driver { get; set; }
    }
}
