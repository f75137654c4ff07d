/*
 * Describes one past trip or job for a history list. Pickup and dropoff each pair a
 * TorrizoDateTime with a HistoryLocation, while the fare and earnings arrive as preformatted
 * strings. LatLng is the shared coordinate type used across these models.
 */
using System;

namespace Rensaria.Services.Abstractions.Models
{
    public class HistoryViewModel
    {
        public string UId { get; set; }
        public string Type { get; set; }
        public TorrizoDateTime  PickupDateTime { get; set; }
        public HistoryLocation PickupLocation { get; set; }
        public TorrizoDateTime DropoffDateTime { get; set; }
        public HistoryLocation DropoffLocation { get; set; }
        public string Fare { get; set; }

        public string Earnings { get; set; }
        public string CarInfo { get; set; }
        public string ImageUrl { get; set; }
    }

    /// <summary>
    /// Same shape as TorrizoLocationViewModel but without Clone. Copying it shares the Geography
    /// instance.
    /// </summary>
    public class HistoryLocation
    {
        public string PlaceId { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public LatLng Geography { get; set; }
    }

    /// <summary>
    /// Lat and Lng are doubles that default to 0, so an unset point reads as 0,0 rather than as
    /// null.
    /// </summary>
    public class LatLng
    {
        public double Lat { get; set; }
        public double Lng { get; set; }
    }
}
