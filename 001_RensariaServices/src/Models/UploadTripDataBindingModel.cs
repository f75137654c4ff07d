/*
 * Pairs a booking id with a list of trip positions.
 */
using System.Collections.Generic;

namespace Rensaria.Services.Models
{
    public class UploadTripDataBindingModel
    {
        public long BookingId { get; set; }
        public List<TripPosition> Positions { get; set; }
    }
}
