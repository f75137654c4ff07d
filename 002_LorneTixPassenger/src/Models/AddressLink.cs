using Prism.Mvvm;
using Rensaria.Services.Abstractions.Models;
using Xamarin.Forms;

namespace LorneTix.Passenger.Models
{
    /// <summary>
    /// One row of the recent, favourite, nearby or prediction lists. Id is the favourite's server
    /// id, 0 while the place is not a favourite.
    /// </summary>
    public class AddressLink : BindableBase
    {
        /// <summary>
        /// Placeholders a list shows alone when it has no rows or failed to load; they are told
        /// apart from real rows by reference only.
        /// </summary>
        public static readonly AddressLink Empty = new AddressLink();
        public static readonly AddressLink Error = new AddressLink();

        private long _id;
        private ImageSource _imageSource;

        public long Id
        {
            get => _id;
            set => SetProperty(ref _id, value, () => RaisePropertyChanged(nameof(ImageSource)));
        }

        public string PlaceId { get; set; }

        public string Header { get; set; }

        public string Details { get; set; }

        public string Address { get; set; }

        public LatLng Location { get; set; }

        /// <summary>
        /// Name of the view-model method that filled the list this row belongs to, so a favourite
        /// toggle knows which list to mark busy and reload.
        /// </summary>
        public string RefreshParentName { get; set; }

        /// <summary>
        /// The row's image; without one set, the favourite star, lit while Id is not 0.
        /// </summary>
        public ImageSource ImageSource
        {
            get => _imageSource ?? (Id != 0 ? "favorite_tab.png" : "favorite_tab_inactive.png");
            set => SetProperty(ref _imageSource, value);
        }
    }
}
