/*
 * Shows a basket built from an OfferModel and sends the same model on to the order summary. A new
 * entry copies the offer's details into OrderDetails. Plus and minus change Quantity on those
 * detail objects and raise PriceText, which sums their totals each time it is read. Ordering drops
 * the zero lines, writes the rest back into the offer model and navigates with it. Coming back
 * from the summary leaves the basket as it was.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using LorneTix.Passenger.Views.Popups;
using MvvmHelpers;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Rensaria.Services.Abstractions;

namespace LorneTix.Passenger.ViewModels
{
    /// <summary>
    /// The basket: the items chosen on the offer details page, with their quantities still
    /// changeable, and the way on to the order summary.
    /// </summary>
    public class OrderPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The text before the total on the button; PriceText appends the amount.
        /// </summary>
        public const string OrderButtonText = "CONTINUE";

        private OfferModel _offerModel;
        private bool _isRefreshing;

        public OrderPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ISettingsService settingsService)
            : base(navigationService, pageDialogService, settingsService)
        {
            OrderDetails = new ObservableRangeCollection<OrderDetail>();
            // The button is disabled while busy; ObservesProperty re-evaluates it each time IsBusy
            // changes.
            OrderCommand = new DelegateCommand(async () => await SafeExecuteAsync(OrderAsync), () => !IsBusy)
                .ObservesProperty(() => IsBusy);
            MinusCommand = new DelegateCommand<OrderDetail>(SubtractDetail);
            PlusCommand = new DelegateCommand<OrderDetail>(AddDetail);
        }

        public ObservableRangeCollection<OrderDetail> OrderDetails { get; }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        /// <summary>
        /// The button label with the basket total, e.g. "CONTINUE (€7.00)".
        /// </summary>
        public string PriceText => $"{OrderButtonText}{OrderDetails.Sum(o => o.TotalPrice): (€0.00)}";

        public DelegateCommand OrderCommand { get; }
        public DelegateCommand<OrderDetail> MinusCommand { get; }
        public DelegateCommand<OrderDetail> PlusCommand { get; }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Coming back from the summary keeps the basket as it was left.
            if (parameters.GetNavigationMode() == NavigationMode.Back) return;

            _offerModel = parameters.GetValue<OfferModel>("OfferModel");
            // A new entry without an offer model cannot build a basket, so it fails at once.
            if (_offerModel == null) throw new ArgumentException("OfferModel is null");

            // PriceText is computed and not stored, so it is raised after the items change.
            OrderDetails.ReplaceRange(_offerModel.OrderDetails);
            RaisePropertyChanged(nameof(PriceText));
        }

        private void AddDetail(OrderDetail detail)
        {
            // The total changes with the quantity, so the button label is raised again.
            detail.Quantity += 1;
            RaisePropertyChanged(nameof(PriceText));
        }

        private void SubtractDetail(OrderDetail detail)
        {
            // Quantities stop at zero, so a line can go down to zero but no further.
            if (detail.Quantity == 0) return;
            detail.Quantity -= 1;
            RaisePropertyChanged(nameof(PriceText));
        }

        private async Task OrderAsync()
        {
            // Items taken down to zero are left out of the order.
            var items = OrderDetails.Where(x => x.Quantity > 0).ToArray();

            if (items.Length == 0)
            {
                // Every line is at zero, so nothing is sent and the page stays open.
                await DialogPopup.ShowWarning("No items chosen",
                    "Insert the requested quantity for the items you wish to purchase",
                    "Ok");
                return;
            }

            // items is a separate array, so clearing the offer's list here does not empty it
            // before AddRange.
            _offerModel.OrderDetails.Clear();
            _offerModel.OrderDetails.AddRange(items);

            // The summary receives the same offer model, now holding only lines with a quantity.
            await NavigationService.NavigateToViewModelAsync<OrderSummaryViewModel>(
                new NavigationParameters { { "OfferModel", _offerModel } });
        }
    }
}
