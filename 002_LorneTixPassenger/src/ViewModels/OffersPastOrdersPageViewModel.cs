using System;
using System.Globalization;
using LorneTix.Passenger.Converters;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.ViewModels.Base;
using MvvmHelpers;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;

namespace LorneTix.Passenger.ViewModels
{
    /// <summary>
    /// A past food order: the offer, the items bought, when, and its status, with a way to contact
    /// us about it.
    /// </summary>
    public class OffersPastOrdersPageViewModel : ViewModelBase
    {
        private OfferModel _offerModel;
        private string _pageTitle = "Past order";
        private string _datePurchased;
        private string _infoText;

        public OffersPastOrdersPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ISettingsService settingsService)
            : base(navigationService, pageDialogService, settingsService)
        {
            OrderDetails = new ObservableRangeCollection<OrderDetail>();
            ContactCommand = new DelegateCommand(async () => await SafeExecuteAsync(
                () => NavigationService.NavigateToViewModelAsync<ContactUsPageViewModel>()));
            MinusCommand = new DelegateCommand<OrderDetail>(detail =>
            {
                if (detail.Quantity > 0) detail.Quantity -= 1;
            });
            PlusCommand = new DelegateCommand<OrderDetail>(detail => detail.Quantity += 1);
        }

        public OfferModel OfferModel
        {
            get => _offerModel;
            set => SetProperty(ref _offerModel, value);
        }

        public ObservableRangeCollection<OrderDetail> OrderDetails { get; }

        public string PageTitle
        {
            get => _pageTitle;
            set => SetProperty(ref _pageTitle, value);
        }

        public string DatePurchased
        {
            get => _datePurchased;
            set => SetProperty(ref _datePurchased, value);
        }

        public string InfoText
        {
            get => _infoText;
            set => SetProperty(ref _infoText, value);
        }

        public DelegateCommand ContactCommand { get; }
        public DelegateCommand<OrderDetail> MinusCommand { get; }
        public DelegateCommand<OrderDetail> PlusCommand { get; }

        /// <summary>
        /// Takes "OfferModel" (required), "datePurchased" and "orderStatus".
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.GetNavigationMode() == NavigationMode.Back) return;

            OfferModel = parameters.GetValue<OfferModel>("OfferModel");
            if (OfferModel == null) throw new ArgumentException("OfferModel is null");

            OrderDetails.ReplaceRange(OfferModel.OrderDetails);

            if (parameters.ContainsKey("datePurchased"))
            {
                DatePurchased = parameters.GetValue<DateTime>("datePurchased").ToString("dd/MM/yyyy HH:mm");
            }

            if (parameters.ContainsKey("orderStatus"))
            {
                InfoText = (string)new OrderStatusConverter().Convert(parameters.GetValue<OfferOrderStatus>("orderStatus"), typeof(string), null, CultureInfo.CurrentCulture);
            }
        }
    }
}
