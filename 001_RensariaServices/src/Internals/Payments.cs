/*
 * Two models, each wrapping one string: a card token or a card id.
 */
namespace Rensaria.Services.Internals
{
    internal class StripeAddCardBindingModel
    {
        public string CardToken { get; set; }
    }

    public class StripeUpdateDefaultCardBindingModel
    {
        public string cardId { get; set; }
    }
}
