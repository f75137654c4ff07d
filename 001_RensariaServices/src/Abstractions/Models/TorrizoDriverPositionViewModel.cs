namespace Rensaria.Services.Abstractions.Models
{
    public class TorrizoDriverPositionViewModel
    {
        /// <summary>
        /// The identifier of the Driver
        /// </summary>
        public long DriverId { get; set; }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public LatLng LatLng { get; set; }

        /// <summary>
        /// Bearing is passed through as a string without parsing.
        /// </summary>
        public string BearingInfo { get; set; }
    }
}
