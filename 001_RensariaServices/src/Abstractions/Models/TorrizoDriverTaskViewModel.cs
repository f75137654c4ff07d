/*
 * Describes a driver task: its status, the car's display name, registration, address and image,
 * its service family, and a kilometer reading.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class TorrizoDriverTaskViewModel
    {
        public long TorrizoTaskId { get; set; }
        public TorrizoTaskStatus TorrizoTaskStatus { get; set; }
        public string CarDisplay { get; set; }
        public string CarRegistrationNumber { get; set; }

        public string CarAddress { get; set; }
        public string CarImageUrl { get; set; }
        /// <summary>
        /// CarInspectionId is nullable, unlike the other ids here, so it can be unset.
        /// </summary>
        public long? CarInspectionId { get; set; }
        public long CarServiceFamilyId { get; set; }
        public string CarServiceFamilyDescription { get; set; }

        public int Kilometers { get; set; }
    }
}
