/*
 * Holds a user's profile: contact details with confirmation flags, photo and culture, display
 * preferences, four notification switches, and nested client and driver profiles. Gender,
 * TaxiBookingMode and PreferredMapColor are plain ints here, and DateOfBirth is a string.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class UserProfileViewModel
    {
        public string Email { get; set; }
        public bool EmailConfirmed { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int Gender { get; set; }
        public string Address { get; set; }
        public string PhoneNumberCountryCode { get; set; }
        public string PhoneNumber { get; set; }
        public bool PhoneNumberConfirmed { get; set; }
        public string PhotoUrl { get; set; }
        public string Culture { get; set; }
        public string DateOfBirth { get; set; }
        public int TaxiBookingMode { get; set; }
        public string BuddyAvatar { get; set; }
        public int PreferredMapColor { get; set; }
        public bool PushNotificationsEnabled { get; set; }
        public bool EmailNotificationsEnabled { get; set; }
        public bool TextNotificationsEnabled { get; set; }
        public bool CallNotificationsEnabled { get; set; }
  
        /// <summary>
        /// ClientProfile and TorrizoDriverProfile are reference types, so check each for null
        /// before reading its fields.
        /// </summary>
        public ClientProfileViewModel ClientProfile { get; set; }

        public TorrizoDriverProfileViewModel TorrizoDriverProfile { get; set; }
    }
}
