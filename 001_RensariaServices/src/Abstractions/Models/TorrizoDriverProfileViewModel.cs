/*
 * Holds links to a driver's license, ID and passport documents, plus a commission message.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class TorrizoDriverProfileViewModel
    {
        public string DriverLicenseUrl { get; set; }

        public string DriverIdUrl { get; set; }

        public string DriverPassportUrl { get; set; }

        public string DriverCommissionMessage { get; set; }
    }
}
