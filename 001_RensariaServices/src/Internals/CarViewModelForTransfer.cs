namespace Rensaria.Services.Internals
{
    /// <summary>
    /// A car offered for a transfer by GetTransferServiceAvailableCars.
    /// </summary>
    public class CarViewModelForTransfer
    {
        /// <summary>
        /// The car family (category) the car belongs to.
        /// </summary>
        public long Id { get; set; }

        public decimal? EstimatedPrice { get; set; }

        public FuelType FuelType { get; set; }

        public TransmissionType TransmissionType { get; set; }
    }
}
