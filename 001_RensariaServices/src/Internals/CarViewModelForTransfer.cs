namespace Rensaria.Services.Internals
{
    /// <summary>
    /// A car offered for a transfer by GetTransferServiceAvailableCars.
    /// </summary>
    public class CarViewModelForTransfer
    {
        public long Id { get; set; }

        public string Description { get; set; }

        public FuelType FuelType { get; set; }

        public TransmissionType TransmissionType { get; set; }
    }
}
