using Rensaria.Services.Abstractions.Models;

namespace LorneTix.Passenger.Models
{
    /// <summary>
    /// The ride being booked on the main page: its chosen category and end points, and the server
    /// id of the request once it is sent.
    /// </summary>
    public class BookingRequestModel
    {
        public long RequestId { get; set; }

        public long TorrizoCategoryId { get; set; }

        public TorrizoLocationViewModel PickupLocationViewModel { get; set; }

        public TorrizoLocationViewModel DropoffLocationViewModel { get; set; }

        /// <summary>
        /// Drops everything chosen so far, so the next booking starts empty.
        /// </summary>
        public void Reset()
        {
            RequestId = 0;
            TorrizoCategoryId = 0;
            PickupLocationViewModel = null;
            DropoffLocationViewModel = null;
        }
    }
}
