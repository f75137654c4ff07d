using Prism.Mvvm;
using Rensaria.Services.Abstractions.Models;

namespace LorneTix.Passenger.Models
{
    /// <summary>
    /// One item of a food offer with the quantity ordered. An order line read back from the server
    /// carries only the item id and quantity.
    /// </summary>
    public class OrderDetail : BindableBase
    {
        private int _quantity;
        private bool _isAdded;

        public OrderDetail()
        {
        }

        public OrderDetail(OfferItemViewModel item)
        {
            OfferItemId = item.Id;
            Name = item.Name;
            Description = item.Description;
            Image = item.Image;
            Price = item.Price;
        }

        public long OfferItemId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Image { get; set; }

        public decimal Price { get; set; }

        /// <summary>
        /// Setting a quantity puts the item in the basket while it is above 0.
        /// </summary>
        public int Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value, () =>
            {
                IsAdded = value > 0;
                RaisePropertyChanged(nameof(TotalPrice));
            });
        }

        public bool IsAdded
        {
            get => _isAdded;
            set => SetProperty(ref _isAdded, value);
        }

        public decimal TotalPrice => Price * Quantity;
    }
}
