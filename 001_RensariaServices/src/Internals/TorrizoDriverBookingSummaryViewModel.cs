namespace Rensaria.Services.Internals
{
    /// <summary>
    /// What the driver's ClientDropoff returns: the booking and what it cost.
    /// </summary>
    public class TorrizoDriverBookingSummaryViewModel
    {
        public long BookingId { get; set; }

        public string Price { get; set; }

        public string Currency { get; set; }
    }
}
