using System.Collections.Generic;
using LorneTix.Passenger.Models;

namespace LorneTix.Passenger.Services
{
    /// <summary>
    /// The passenger's payment methods as PassengerService.GetPaymentMethods returns them.
    /// </summary>
    public class PaymentMethodsResult
    {
        public List<PaymentMethodViewModel> Items { get; set; } = new List<PaymentMethodViewModel>();
    }
}
