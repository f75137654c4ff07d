using System;
using System.Linq;
using System.Threading.Tasks;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.Views;
using Prism.Commands;
using Prism.Navigation;
using Rensaria.Services.Abstractions.Models;
using Xamarin.Forms;
using PaymentMethodViewModel = LorneTix.Passenger.Models.PaymentMethodViewModel;

namespace LorneTix.Passenger.ViewModels
{
    /// <summary>
    /// Map page state while the passenger is on the way to the drop-off: the route, the arrival
    /// time, and changes of drop-off or payment method. One shared instance per page model,
    /// created by Initialize.
    /// </summary>
    public sealed class OnTripMainPageState : MainPageStateBase
    {
        private string _estimatedTimeOfArrival;
        private string _paymentMethod;
        private string _paymentMethodImage;
        private bool _isExpanded = true;
        private bool _isOnChangeDropoff;

        public static OnTripMainPageState Instance { get; private set; }

        public override string NavBarTitle => "On Trip";

        public override string NavBarButtonImage => "burger_onmap.png";

        public override GridLength MapHeight => new GridLength(1, GridUnitType.Star);

        public override bool IsMenuButtonVisible => false;

        public override bool IsRecenterButtonVisible => true;

        public override bool IsChooseVehicleCtrlVisible => false;

        public string DropoffAddress => DisplayName(Model.AssignedBookingData?.DropoffLocation);

        /// <summary>
        /// Arrival clock time, "HH:mm", set from the route on each driver update.
        /// </summary>
        public string EstimatedTimeOfArrival
        {
            get => _estimatedTimeOfArrival;
            set => SetProperty(ref _estimatedTimeOfArrival, value);
        }

        /// <summary>
        /// Name of the payment method of the ride, as the wallet shows it.
        /// </summary>
        public string PaymentMethod
        {
            get => _paymentMethod;
            private set => SetProperty(ref _paymentMethod, value);
        }

        public string PaymentMethodImage
        {
            get => _paymentMethodImage;
            private set => SetProperty(ref _paymentMethodImage, value);
        }

        /// <summary>
        /// Whether the arrival time and payment rows are shown.
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        public bool IsOnChangeDropoff
        {
            get => _isOnChangeDropoff;
            set => SetProperty(ref _isOnChangeDropoff, value);
        }

        public DelegateCommand ChangeDropoffCommand { get; }

        public DelegateCommand CancelChangeDropoffCommand { get; }

        public DelegateCommand ChangePaymentMethodCommand { get; }

        public DelegateCommand ExpandCollapseCommand { get; }

        public DelegateCommand MenuCommand { get; }

        /// <summary>
        /// The trip cannot be left from the phone.
        /// </summary>
        public override bool OnBackButtonPressed() => false;

        public override async Task OnEnter(INavigationParameters parameters)
        {
            await base.OnEnter(parameters);

            HideIdleMapControls();
            Model.HideDriverPins();

            IsOnChangeDropoff = false;
            RaisePropertyChanged(nameof(DropoffAddress));

            ShowViews(true);

            StartDriverUpdates(nameof(OnTripMainPageState));

            await Task.WhenAll(
                Model.UpdateDriverLocationAsync(nameof(OnTripMainPageState)),
                RefreshPaymentMethodAsync());
        }

        public override Task OnExit(INavigationParameters parameters)
        {
            StopDriverUpdates();

            // Leaving for the drop-off choice keeps the trip on the map.
            if (!parameters.ContainsKey("LocationMode"))
            {
                RemoveTripFromMap();
                EstimatedTimeOfArrival = null;
            }

            ShowViews(false);

            return base.OnExit(parameters);
        }

        /// <summary>
        /// Takes the payment method the wallet returns and sets it on the ride.
        /// </summary>
        public override bool OnNavigatedTo(INavigationParameters parameters)
        {
            if (!parameters.ContainsKey(nameof(PaymentMethodViewModel)))
            {
                return false;
            }

            var paymentMethod = parameters.GetValue<PaymentMethodViewModel>(nameof(PaymentMethodViewModel));

            Task.Run(async () =>
            {
                if (paymentMethod != null && await Model.ChangePaymentMethodImplAsync(paymentMethod))
                {
                    await RefreshPaymentMethodAsync();
                }
            });

            return true;
        }

        public static void Initialize(MainPageViewModel model)
        {
            Instance = new OnTripMainPageState(model);
        }

        private OnTripMainPageState(MainPageViewModel model) : base(model)
        {
            // The new drop-off is chosen in the location state, which sends it and comes back.
            ChangeDropoffCommand = new DelegateCommand(async () =>
            {
                IsOnChangeDropoff = true;
                await Model.GoToState(ChooseLocationsMainPageState.Instance, new NavigationParameters
                {
                    { "LocationMode", LocationMode.OnTripDropOff }
                });
            });

            CancelChangeDropoffCommand = new DelegateCommand(() => IsOnChangeDropoff = false);

            ChangePaymentMethodCommand = new DelegateCommand(async () =>
            {
                await Model.NavigationService.NavigateToViewModelAsync<WalletPageViewModel>(new NavigationParameters
                {
                    { "useMode", "selectPaymentMethod" }
                });
            });

            ExpandCollapseCommand = new DelegateCommand(() => IsExpanded = !IsExpanded);

            MenuCommand = new DelegateCommand(() => Model.OpenMenuCommand.Execute());

            CancelCommand = new DelegateCommand(() => IsOnChangeDropoff = false);

            Model.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(MainPageViewModel.AssignedBookingData))
                {
                    RaisePropertyChanged(nameof(DropoffAddress));
                }
            };

            AddView(new OnTripHeaderView(), Model.Page.AddHeader);
            AddView(new OnTripMainPageStateView(), Model.Page.AddFooter);
        }

        /// <summary>
        /// Finds the ride's payment method among the passenger's, for its name and picture; the
        /// card is matched by its id.
        /// </summary>
        private async Task RefreshPaymentMethodAsync()
        {
            var data = Model.AssignedBookingData;

            if (data == null)
            {
                return;
            }

            PaymentMethodViewModel method = null;

            try
            {
                var methods = (await Model.PassengerService.GetPaymentMethods(false, true))?.Items;

                method = methods?.FirstOrDefault(x => x.PaymentMethodType == data.PaymentMethod &&
                                                      (data.PaymentMethod != PaymentMethodExtended.CreditCard || x.CardInfo?.Id == data.StripeCardId));
            }
            catch (Exception exception)
            {
                Model.TrackError(exception);
            }

            PaymentMethod = method?.Name ?? data.PaymentMethod.ToString();
            PaymentMethodImage = method?.Image ?? "creditcard.png";
        }
    }
}
