/*
 * Holds a linked PayPal account as a string.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class PayPalInfoViewModel
    {
        public string Account { get; set; }
    }
}
