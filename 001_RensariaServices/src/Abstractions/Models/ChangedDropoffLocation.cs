/*
 * Reports a changed dropoff for a booking request, with the location held as a string rather than
 * a LatLng.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class ChangedDropoffLocation
    {
        public long BookingRequestId { get; set; }
        public string Name { get; set; }
        public string DropoffAddress { get; set; }
        public string DropoffLocation { get; set; }
    }
}
