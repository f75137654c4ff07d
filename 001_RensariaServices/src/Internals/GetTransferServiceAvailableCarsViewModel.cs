/*
 * Holds transfer-service options and the list of available transfer cars, as plain settable
 * properties with no logic.
 */
namespace Rensaria.Services.Internals
{
    public class GetTransferServiceAvailableCarsViewModel
    {
        public bool HasBoatService { get; set; }

        public int? BookLaterMinimumBookingHours { get; set; }

        public bool AllowElectronicPayments { get; set; }

        /// <summary>
        /// Not initialized here, so it stays null until assigned.
        /// </summary>
        public System.Collections.Generic.List<CarViewModelForTransfer> CarViewModelForTransfers { get; set; }
    }
}
