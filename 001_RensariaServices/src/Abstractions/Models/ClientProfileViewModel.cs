/*
 * Holds a client's rating, which stays null when none is set.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class ClientProfileViewModel
    {
        public decimal? Rating { get; set; }
    }
}
