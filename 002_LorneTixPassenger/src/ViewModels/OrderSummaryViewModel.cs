/*
 * Shows a food order built from an OfferModel, either before it is placed or after. A new entry
 * reads useMode into IsSubmitted, then fills the items, the verification card and the delivery
 * quote. The quote sets PriceText to the button label with the total. A placed order takes its
 * delivery price and status from the parameters and fetches the offer's items. Returning from the
 * wallet replaces the card and quotes again. OrderAsync places the order, sets IsSubmitted, which
 * disables both commands, and goes back to the root after the success popup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LorneTix.Passenger.Converters;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using LorneTix.Passenger.Views.Popups;
using MvvmHelpers;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using PaymentMethodViewModel = LorneTix.Passenger.Models.PaymentMethodViewModel;

namespace LorneTix.Passenger.ViewModels
{
    /// <summary>
    /// Review of a food order before it is placed: items, delivery address and costs. The order is
    /// paid in cash on delivery and verified with a card. With "useMode" "upcoming" or "past" it
    /// shows an order already placed, read only.
    /// </summary>
    public class OrderSummaryViewModel : ViewModelBase
    {
        /// <summary>
        /// The button label before the total; it also shows alone until the first quote arrives.
        /// </summary>
        public const string OrderButtonText = "ORDER";

        private readonly IOfferService _offerService;
        private readonly PassengerService _passengerService;
        private readonly IFacebookEventService _facebookEventService;
        private OfferModel _offerModel;
        /// <summary>
        /// OrderAsync compares against Empty to refuse an order without a card.
        /// </summary>
        private PaymentMethodViewModel _verificationMethod = PaymentMethodViewModel.Empty;
        private decimal _deliveryCost;
        private bool _isRefreshing;
        private bool _isSubmitted;
        /// <summary>
        /// Shows "ORDER" alone until RefreshDeliveryCostAsync or a status replaces it.
        /// </summary>
        private string _priceText = OrderButtonText;

        public OrderSummaryViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ISettingsService settingsService,
            IOfferService offerService, PassengerService passengerService, IFacebookEventService facebookEventService)
            : base(navigationService, pageDialogService, settingsService)
        {
            _offerService = offerService;
            _passengerService = passengerService;
            _facebookEventService = facebookEventService;

            OrderDetails = new ObservableRangeCollection<OrderDetail>();
            // A fixed cash method built from a service model of type "Cash"; it has no setter and
            // never changes.
            PaymentMethod = PaymentMethodViewModel.CreateFromServiceModel(
                new Rensaria.Services.Abstractions.Models.PaymentMethodViewModel { Type = "Cash" });

            // Ordering is blocked while busy, while loading, or once placed; each observed
            // property re-evaluates the command when it changes.
            OrderCommand = new DelegateCommand(async () => await SafeExecuteAsync(OrderAsync), () => !IsBusy && !IsRefreshing && !IsSubmitted)
                .ObservesProperty(() => IsBusy)
                .ObservesProperty(() => IsRefreshing)
                .ObservesProperty(() => IsSubmitted);
            // The wallet opens in its verification mode; the card it returns arrives in the Back
            // branch of OnNavigatedTo.
            ChangeVerificationMethodCommand = new DelegateCommand(async () => await SafeExecuteAsync(
                    () => NavigationService.NavigateToViewModelAsync<WalletPageViewModel>(new NavigationParameters { { "useMode", "selectVerificationMethod" } })),
                () => !IsBusy && !IsSubmitted)
                .ObservesProperty(() => IsBusy)
                .ObservesProperty(() => IsSubmitted);
            // A plain step back, with no parameters.
            NavigateBackCommand = new DelegateCommand(async () => await NavigationService.GoBackAsync());
        }

        public ObservableRangeCollection<OrderDetail> OrderDetails { get; }

        /// <summary>
        /// Null until the offer model arrives, so it is raised once the model is set.
        /// </summary>
        public string Address => _offerModel?.DeliveryLocation?.Address;

        /// <summary>
        /// Computed, with no change notice of its own; OnNavigatedTo raises it after loading.
        /// </summary>
        public decimal OrderCost => OrderDetails.Sum(x => x.TotalPrice);

        public decimal DeliveryCost
        {
            get => _deliveryCost;
            // TotalCost depends on this value, so it is raised with every change.
            set => SetProperty(ref _deliveryCost, value, () => RaisePropertyChanged(nameof(TotalCost)));
        }

        /// <summary>
        /// For example, an order of 7.00 with a delivery of 2.50 gives 9.50.
        /// </summary>
        public decimal TotalCost => OrderCost + DeliveryCost;

        public string PriceText
        {
            get => _priceText;
            set => SetProperty(ref _priceText, value);
        }

        /// <summary>
        /// Cash, paid on delivery.
        /// </summary>
        public PaymentMethodViewModel PaymentMethod { get; }

        public PaymentMethodViewModel VerificationMethod
        {
            get => _verificationMethod;
            set => SetProperty(ref _verificationMethod, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        /// <summary>
        /// True for an order already placed; its verification method can no longer change.
        /// </summary>
        public bool IsSubmitted
        {
            get => _isSubmitted;
            set => SetProperty(ref _isSubmitted, value);
        }

        public DelegateCommand OrderCommand { get; }
        public DelegateCommand ChangeVerificationMethodCommand { get; }
        public DelegateCommand NavigateBackCommand { get; }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The wallet returns the chosen verification method; the delivery cost is quoted again
            // with it.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                // A step back without a payment method leaves the card and the cost as they were.
                if (parameters.ContainsKey(nameof(PaymentMethodViewModel)))
                {
                    VerificationMethod = parameters.GetValue<PaymentMethodViewModel>(nameof(PaymentMethodViewModel));
                    // The quote takes the card id, so a new card needs a new quote.
                    await SafeExecute(RefreshDeliveryCostAsync);
                }

                return;
            }

            _offerModel = parameters.GetValue<OfferModel>("OfferModel");
            if (_offerModel == null) throw new ArgumentException("OfferModel is null");
            // The offer id is needed by every quote, fetch and order below.
            if (_offerModel.Offer == null) throw new ArgumentException("Offer of OfferModel is null");
            RaisePropertyChanged(nameof(Address));

            var useMode = parameters.GetValue<string>("useMode");
            // Any other useMode, or none, is treated as a new order.
            IsSubmitted = useMode == "upcoming" || useMode == "past";

            try
            {
                // Refreshing disables the order button until loading ends; the finally block
                // clears it even when loading fails.
                IsRefreshing = true;
                await SafeExecute(async () =>
                {
                    if (IsSubmitted)
                    {
                        await LoadPlacedOrderAsync(parameters);
                    }
                    else
                    {
                        OrderDetails.ReplaceRange(_offerModel.OrderDetails);
                        // Passing null selects the default card branch of
                        // GetVerificationMethodAsync.
                        VerificationMethod = await GetVerificationMethodAsync(null);
                        await RefreshDeliveryCostAsync();
                    }
                });
            }
            finally
            {
                IsRefreshing = false;
                // These totals are computed from OrderDetails, which was refilled during loading,
                // so they are raised once it is done.
                RaisePropertyChanged(nameof(OrderCost));
                RaisePropertyChanged(nameof(TotalCost));
            }
        }

        /// <summary>
        /// A placed order carries only item ids and quantities, so the offer's items are fetched
        /// for their names and prices.
        /// </summary>
        private async Task LoadPlacedOrderAsync(INavigationParameters parameters)
        {
            // No delivery price in the parameters counts as zero; the setter raises TotalCost as
            // well.
            DeliveryCost = parameters.GetValue<decimal?>("deliveryPrice") ?? 0m;
            // For a placed order the button shows the status instead of a price.
            PriceText = StatusText(parameters.GetValue<OfferOrderStatus>("orderStatus"));

            var items = await _offerService.GetOfferItemsOfOffer(_offerModel.Offer.Id);
            // Each detail found among the offer's items is rebuilt from that item with its
            // quantity kept; a detail with no match stays as it was, and the order of lines is
            // unchanged.
            OrderDetails.ReplaceRange(_offerModel.OrderDetails
                .Select(detail => new { detail, item = items.FirstOrDefault(x => x.Id == detail.OfferItemId) })
                .Select(x => x.item != null ? new OrderDetail(x.item) { Quantity = x.detail.Quantity } : x.detail)
                .ToList());

            // The card the order carries, or none: a placed order takes no default card.
            VerificationMethod = await GetVerificationMethodAsync(parameters.GetValue<string>("stripeCardId") ?? string.Empty);
        }

        /// <summary>
        /// The card with the given id; without one (a new order), the default card, else the first card.
        /// </summary>
        private async Task<PaymentMethodViewModel> GetVerificationMethodAsync(string stripeCardId)
        {
            // Only cards with card info are kept, so the lookups below can read CardInfo.Id with
            // no null check.
            var cards = (await _passengerService.GetPaymentMethods(false, false)).Items
                .Where(x => x.PaymentMethodType == PaymentMethodExtended.CreditCard && x.CardInfo != null)
                .ToList();

            // With an id, only that exact card counts and there is no fallback; with null, the
            // default card is used, else the first.
            var card = stripeCardId != null
                ? cards.FirstOrDefault(x => x.CardInfo.Id == stripeCardId)
                : cards.FirstOrDefault(x => x.IsDefault) ?? cards.FirstOrDefault();

            // With no card found, Empty is returned, and OrderAsync then refuses to order.
            return card ?? PaymentMethodViewModel.Empty;
        }

        private async Task RefreshDeliveryCostAsync()
        {
            // The quote uses the current time, the delivery place, the lines, cash as the payment
            // and the card id.
            DeliveryCost = await _offerService.CalculateDeliveryCost(
                _offerModel.Offer.Id,
                DateTime.Now,
                _offerModel.DeliveryLocation,
                Address,
                GetOrderLines(),
                PaymentMethodExtended.Cash,
                VerificationMethod.CardInfo?.Id,
                null);

            // With 7.00 of items and 2.50 of delivery this gives "ORDER (€9.50)".
            PriceText = $"{OrderButtonText}{TotalCost: (€0.00)}";
        }

        /// <summary>
        /// The status as the order lists show it, e.g. Done as "COMPLETED".
        /// </summary>
        private static string StatusText(OfferOrderStatus status)
        {
            // A new converter for each call, run with the current culture.
            return (string)new OrderStatusConverter().Convert(status, typeof(string), null, CultureInfo.CurrentCulture);
        }

        private List<Tuple<int, int>> GetOrderLines()
        {
            // Each line becomes a pair of item id (cast to int) and quantity.
            return OrderDetails.Select(x => Tuple.Create((int)x.OfferItemId, x.Quantity)).ToList();
        }

        private async Task OrderAsync()
        {
            // Without a card the order is not sent; the warning asks for one.
            if (VerificationMethod == PaymentMethodViewModel.Empty)
            {
                await DialogPopup.ShowWarning("Verification method", "Please add a card to verify your order.", "Ok");
                return;
            }

            // Sent with the same values as the delivery quote, so the order matches what was
            // shown.
            var order = await _offerService.CreateOfferOrderFromClientApp(
                _offerModel.Offer.Id,
                DateTime.Now,
                _offerModel.DeliveryLocation,
                Address,
                GetOrderLines(),
                PaymentMethodExtended.Cash,
                VerificationMethod.CardInfo?.Id,
                null,
                null);

            // Setting this disables ordering and the card change, so the order cannot be sent
            // twice from this page.
            IsSubmitted = true;
            PriceText = StatusText(order.OrderStatus);
            // Logs the offer id with the order's price, or with the shown total when the order
            // carries no price.
            _facebookEventService.LogOffer(_offerModel.Offer.Id.ToString(), (double)(order.Price ?? TotalCost));

            // Closing the success popup returns to the root of the navigation stack.
            await DialogPopup.ShowSuccess("Thank you!", "Your order has been placed.", "Ok",
                async () => await NavigationService.GoBackToRootAsync());
        }
    }
}
