/*
 * Sends profile edits. It uses Surname and a long Gender, whereas UserProfileViewModel uses
 * LastName and an int Gender, so values must be mapped between the two models.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class UpdateProfileViewModel
    {
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public string PhoneNumberCountryCode { get; set; }
        public string PhoneNumber { get; set; }
        public string DateOfBirth { get; set; }
        public long Gender { get; set; }
    }
}
