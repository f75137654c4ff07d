/*
 * Holds one car inspection linked to a task, with its type, four side-image strings, optional
 * readings and free comments.
 */
using Rensaria.Services.Abstractions.Models;

namespace Rensaria.Services.Abstractions.Models
{
    public class CarInspectionViewModel
    {
        public long Id { get; set; }
        public long TorrizoTaskId { get; set; }
        public CarInspectionType InspectionType { get; set; }
        public bool UploadImagesPostponed { get; set; }
        public string FrontImage { get; set; }
        public string BackImage { get; set; }
        public string LeftSideImage { get; set; }
        public string RightSideImage { get; set; }
        /// <summary>
        /// Fuel and Kilometers are nullable, so a reading that was never recorded stays null
        /// instead of 0.
        /// </summary>
        public decimal? Fuel { get; set; }
        public int? Kilometers { get; set; }
        public string Comments { get; set; }
    }
}
