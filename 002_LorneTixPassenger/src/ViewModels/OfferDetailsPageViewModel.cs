/*
 * Shows one offer's items as order lines whose quantities can be changed, prices the chosen lines
 * in the button label, and hands the selection on to the order page. On forward navigation,
 * OnNavigatedTo reads the offer from the "OfferModel" parameter, logs a content view and fills
 * OrderDetails from the offer service. The plus and minus commands change one line's quantity and
 * re-raise ButtonText. OrderCommand copies the chosen lines into the offer and navigates with it.
 */
using Rensaria.Services.Abstractions;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using LorneTix.Passenger.Views.Popups;
using MvvmHelpers;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace LorneTix.Passenger.ViewModels
{
    public class OfferDetailsPageViewModel : ViewModelBase
    {
        public const string OfferButtonText = "ADD TO BASKET";

        private readonly IFacebookEventService _facebookEventService;
        private readonly IOfferService _offerService;
        private OfferModel _offerModel;

        public OfferDetailsPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ISettingsService settingsService,
            IFacebookEventService facebookEventService, IOfferService offerService)
            : base(navigationService, pageDialogService, settingsService)
        {
            _facebookEventService = facebookEventService;
            _offerService = offerService;
            OrderDetails = new ObservableRangeCollection<OrderDetail>();
            OrderCommand = new DelegateCommand(async () => await SafeExecuteAsync(OrderAsync));
            MinusCommand = new DelegateCommand<OrderDetail>(SubtractDetail);
            PlusCommand = new DelegateCommand<OrderDetail>(AddDetail);
        }

        public OfferModel OfferModel
        {
            get => _offerModel;
            set => SetProperty(ref _offerModel, value);
        }

        public string ButtonText
        {
            get
            {
                // The plain label is used when there are no lines or when no line has IsAdded set.
                if (OrderDetails.Count != 0)
                {
                    if (!OrderDetails.All(o => !o.IsAdded))
                    {
                        // The format " (€0.00)" appends the total of the added lines with two
                        // decimals. For example, lines totalling 4.5 and 8 give "ADD TO BASKET
                        // (€12.50)", using the current culture's decimal separator.
                        return $"{OfferButtonText}{OrderDetails.Where(o => o.IsAdded).Sum(o => o.TotalPrice): (€0.00)}";
                    }
                }
                return OfferButtonText;
            }
        }

        public DelegateCommand OrderCommand { get; }
        public DelegateCommand<OrderDetail> MinusCommand { get; }
        public DelegateCommand<OrderDetail> PlusCommand { get; }

        private string offerName;
        private string offerImage;

        public MvvmHelpers.ObservableRangeCollection<OrderDetail> OrderDetails { get; }

        private void AddDetail(OrderDetail detail)
        {
            // No upper limit is applied here.
            detail.Quantity += 1;
            RaisePropertyChanged(nameof(ButtonText));
        }

        private void SubtractDetail(OrderDetail detail)
        {
            // Keeps quantities from going below zero. A press at zero does nothing and raises no
            // change.
            if (detail.Quantity == 0) return;
            detail.Quantity -= 1;
            RaisePropertyChanged(nameof(ButtonText));
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // skip if we are navigating back
            var navType = parameters.GetNavigationMode();
            // Returning from a later page keeps the lines and quantities already loaded, instead
            // of reloading them.
            if (navType == NavigationMode.Back) return;

            // Load parameters
            OfferModel = (OfferModel)parameters["OfferModel"];
          
            // Both checks run before logging or loading, so RefreshOfferItemsAsync can rely on
            // OfferModel.Offer being set.
            if (OfferModel == null) throw new ArgumentException("OfferModel is null");
            if (OfferModel.Offer == null) throw new ArgumentException("Offer of OfferModel is null");

            _facebookEventService.LogContentView("ct_aegean_food_offerdetails", OfferModel.Offer.Name);

            await SafeExecuteAsync(async () => await RefreshOfferItemsAsync());
        }

        private async Task RefreshOfferItemsAsync()
        {
            var offerItems = await _offerService.GetOfferItemsOfOffer(OfferModel.Offer.Id);
            // ReplaceRange swaps the whole collection in one step, so any earlier lines and
            // quantities are discarded.
            OrderDetails.ReplaceRange(offerItems.Select(x => new OrderDetail(x)).ToArray());
        }

        private async Task OrderAsync()
        {
            // A line is ordered only if it has a positive quantity and IsAdded is set.
            var items = OrderDetails.Where(x => x.Quantity > 0 && x.IsAdded).ToArray();

            if (items.Length > 0)
            {
                // Clearing first makes the offer carry only this selection, not lines left from an
                // earlier order attempt.
                OfferModel.OrderDetails.Clear();
                OfferModel.OrderDetails.AddRange(items);

                await NavigationService.NavigateToViewModelAsync<OrderPageViewModel>(
                    new NavigationParameters { { "OfferModel", OfferModel } });
            }
            else
            {
                // Shown when no line meets both conditions, and no navigation happens.
                await DialogPopup.ShowWarning("No items chosen", 
                    "Insert the requested quantity for the items you wish to purchase",
                                              "Ok");
            }
        }
    }
}
