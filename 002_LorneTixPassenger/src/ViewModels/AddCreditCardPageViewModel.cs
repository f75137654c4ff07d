/*
 * Backs a form for entering a payment card: it validates the typed number, expiry, CVV and name,
 * and sends them to Stripe to get a card token that is registered through the account service. The
 * CardNumber setter refreshes the derived ValidCard, NotValidCard, CardImage and CanAddCard
 * values, so the view updates as the user types. OnNavigatedTo records the useMode and
 * forceAllowElectronicPayments parameters, and AddCard later uses them to decide how far back to
 * navigate and what to pass back. Card type detection and final validation share one regular
 * expression and a Luhn check.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Rensaria.Services.Abstractions;
using LorneTix.Passenger.ViewModels.Base;
using LorneTix.Passenger.Views.Popups;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Stripe;

namespace LorneTix.Passenger.ViewModels
{
    public class AddCreditCardPageViewModel : ViewModelBase
    {
        string _cardNumber;
        string _cvv;
        string _expDate;
        string _name;
        string _useMode;

        bool? _forceAllowElectronicPayments = null;

        readonly IAccountService _accountService;

        /// <summary>
        /// Each pattern starts with a four-digit prefix captured in a named group, followed by an
        /// optional dash that is reused between the later blocks. Diners numbers need 6 and then 4
        /// more digits, for 14 in all, and Amex numbers need 6 and then 5, for 15. The remaining
        /// types need three blocks of four, for 16, so "4111-1111-1111-1111" matches Visa.
        /// </summary>
        private const string CardRegex =
            "^(?:(?<Visa>4\\d{3})|(?<MasterCard>5[1-5]\\d{2})|(?<Discover>6011)|(?<DinersClub>(?:3[68]\\d{2})" +
            "|(?:30[0-5]\\d))|(?<Amex>3[47]\\d{2}))([-]?)(?(DinersClub)(?:\\d{6}\\1\\d{4})|(?(Amex)(?:\\d" +
            "{6}\\1\\d{5})|(?:\\d{4}\\1\\d{4}\\1\\d{4})))$";

        public string CardNumber
        {
            get => _cardNumber;
            // The changed number affects every derived card property, so each one is raised here
            // for the bindings.
            set => SetProperty(ref _cardNumber, value, () =>
           {
               RaisePropertyChanged(nameof(CanAddCard));
               RaisePropertyChanged(nameof(ValidCard));
               RaisePropertyChanged(nameof(NotValidCard));
               RaisePropertyChanged(nameof(CardImage));
           });
        }

        public string ExpDate
        {
            get => _expDate;
            // Only CanAddCard depends on the expiry, CVV and name, so the other setters raise just
            // that property.
            set => SetProperty(ref _expDate, value, () =>
            {
                RaisePropertyChanged(nameof(CanAddCard));
            });
        }

        public string CVV
        {
            get => _cvv;
            set => SetProperty(ref _cvv, value, () =>
            {
                RaisePropertyChanged(nameof(CanAddCard));
            });
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value, () =>
            {
                RaisePropertyChanged(nameof(CanAddCard));
            });
        }

        public bool ValidCard
        {
            get
            {
                return ShowCardError(CardNumber ?? "");
            }
        }

        public bool NotValidCard => !ValidCard;

        public string CardImage => GetCardIcon(CardNumber ?? "");

        /// <summary>
        /// The fields only need to be non-empty here; their formats are checked in AddCard. IsBusy
        /// also disables adding while a submission runs.
        /// </summary>
        public bool CanAddCard => ValidCard &&
            !string.IsNullOrEmpty(CardNumber) && !string.IsNullOrEmpty(CVV) &&
            !string.IsNullOrEmpty(ExpDate) && !IsBusy &&
            !string.IsNullOrEmpty(Name) && ValidCard;

        public DelegateCommand AddCardCommand { get; }

        private readonly string _visaImage = "cc_visa.png";
        private readonly string _amexImage = "cc_amex.png";
        private readonly string _masterImage = "cc_master.png";
        private readonly string _discoverImage = "cc_discover.png";
        private readonly string _dinersImage = "cc_diners.png";
        private readonly string _jcbImage = "cc_jcb.png";

        private readonly string _ccImage = "creditcard.png";

        public AddCreditCardPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ISettingsService settingsService,
            IAccountService accountService)
            : base(navigationService, pageDialogService, settingsService)
        {
            this._accountService = accountService;

            // ObservesProperty re-evaluates the can-execute check whenever IsBusy changes, so the
            // button enables and disables with it.
            AddCardCommand = new DelegateCommand(async () => await SafeExecuteAsync(AddCard), () => !IsBusy).ObservesProperty(() => IsBusy);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // If useMode is absent, the value from an earlier navigation to this page is kept.
            if (parameters.ContainsKey("useMode"))
            {
                _useMode = parameters.GetValue<string>("useMode");
            }

            // Unlike useMode, the flag is reset on every navigation, so a missing parameter
            // forwards null.
            _forceAllowElectronicPayments = null;
            if (parameters.ContainsKey("forceAllowElectronicPayments"))
            {
                _forceAllowElectronicPayments = parameters.GetValue<bool>("forceAllowElectronicPayments");
            }
        }

        private async Task AddCard()
        {
            // The current time is read once, so the year check and the expiry check use the same
            // moment.
            var now = DateTime.Now;

            // parse date
            var split = this.ExpDate.Split('/').Select(s => s.Trim()).ToArray();
            // Without a slash, the whole trimmed text becomes the month and the year string is
            // empty.
            var monthStr = split[0];
            // A two-digit year is widened to the 2000s, so "07/27" gives year 2027 and month 7. A
            // missing year, or one of another length, is invalid.
            var yearStr = split.Length > 1 && split[1].Length == 2 ? "20" + split[1] : "";

            // validate month
            if (!int.TryParse(monthStr, out var month) || month < 1 || month > 12)
            {
                await DialogPopup.ShowWarning(
                    "Invalid expiration month",
                    "The month of the expiration date must be a number between 1 and 12.",
                    "Ok",
                    null);
                return;
            }

            // validate year
            if (!int.TryParse(yearStr, out var year) || year < now.Year)
            {
                await DialogPopup.ShowWarning(
                    "Invalid expiration year",
                    "The year of the expiration date must be a number equal or bigger than the current year.",
                    "Ok",
                    null);
                return;
            }

            // The expiry is kept as the first day of its month; the card is treated as valid
            // through the end of that month.
            var expirationDate = new DateTime(year, month, 1);

            // check that card not expired
            if (expirationDate.AddMonths(1) <= now)
            {
                await DialogPopup.ShowWarning(
                    "Card expired",
                    "The credit card you are entering has expired.",
                    "Ok",
                    null);
                return;
            }

            // validate CVV
            if (!int.TryParse(this.CVV, out int cvv) || cvv < 0 || cvv > 999)
            {
                await DialogPopup.ShowWarning(
                    "Invalid CVV",
                    "CVV must be a 3-digit number.",
                    "Ok",
                    null);
                return;
            }

            // Only spaces are removed; dashes are left because the pattern and the Luhn check both
            // accept them.
            var card = this.CardNumber.Replace(" ", ""); // sanitize
            if (!IsCreditCardNumberValid(card))
            {
                await DialogPopup.ShowWarning(
                    "Invalid card number",
                    "The credit card number is NOT valid.",
                    "Ok",
                    null);
                return;
            }

            // get Stripe ApiKey
            var apiKey = await _accountService.GetPublishableApiKey();

            // A null key stops the flow before any Stripe call is made.
            if (apiKey == null)
            {
                await DialogPopup.ShowWarning(
                    "Stripe server error",
                    "Could not retrieve publishable API key.",
                    "Ok",
                    null);
                return;
            }

            // sanitize
            apiKey = apiKey.TrimStart('"').TrimEnd('"');

            // This sets the global Stripe client, with the key and the API base of the "StripeUrl"
            // setting, so it must happen before TokenService is created and used.
            StripeConfiguration.StripeClient = new StripeClient(apiKey, apiBase: SettingsService.GetValueOrDefault("StripeUrl", StripeClient.DefaultApiBase));

            // The year is sent as the four-digit value built above, and the CVV is sent as the
            // text the user typed.
            var options = new TokenCreateOptions
            {
                Card = new TokenCardOptions()
                {
                    Number = card,
                    ExpYear = year.ToString(),
                    ExpMonth = month.ToString(),
                    Cvc = this.CVV,
                    Name = this.Name
                }
            };

            var tokenService = new TokenService();

            Token stripeToken = null;
            try
            {
                // The token is created with a synchronous call on the client configured above. If
                // it fails, the error is reported to App Center and the flow stops before any card
                // is added.
                stripeToken = tokenService.Create(options);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await DialogPopup.ShowError(
                    "Stripe server error",
                    "Could not retrieve token.",
                    "Ok",
                    null);
                return;
            }

            // Only the token id reaches the account service; the raw card details stay on the
            // device.
            var addedCard = await _accountService.AddCard(stripeToken.Id);

            // When the page was opened from a selection flow, the new card is returned as a
            // PaymentMethodViewModel along with the original useMode and flag.
            if (!string.IsNullOrWhiteSpace(this._useMode) && (this._useMode.StartsWith("selectPaymentMethod") || this._useMode.StartsWith("selectVerificationMethod") || this._useMode.StartsWith("selectElectronicPaymentMethod")))
            {
                // For verification and electronic-payment selection, Prism's relative path goes
                // back two pages; for payment-method selection, it goes back three.
                var modePath = this._useMode.StartsWith("selectVerificationMethod") || this._useMode.StartsWith("selectElectronicPaymentMethod") ? "../../" : "../../../";
                await NavigationService.NavigateAsync(modePath,
                    new NavigationParameters()
                    {
                        { "useMode", this._useMode },
                        { "forceAllowElectronicPayments", this._forceAllowElectronicPayments },
                        { "PaymentMethodViewModel", Models.PaymentMethodViewModel.FromCardViewModel(addedCard) }
                    });
            }
            else
            {
                // Outside the selection flows, navigation goes back two pages and carries only the
                // flag.
                await NavigationService.NavigateAsync("../../", new NavigationParameters()
                {
                    { "forceAllowElectronicPayments", this._forceAllowElectronicPayments }
                });
            }
        }

        /// <summary>
        /// The Amex, MasterCard, Visa and Discover types each get their own image. Any other type,
        /// or a number that does not match the pattern, falls back to the generic card image.
        /// </summary>
        private string GetCardIcon(string card)
        {
            var type = GetCardTypeFromNumber(card.Replace(" ", ""));
            if (type.HasValue)
            {
                switch (type.Value)
                {
                    case CreditCardTypeType.MasterCard:
                        return _masterImage;
                    case CreditCardTypeType.Visa:
                        return _visaImage;
                    case CreditCardTypeType.Amex:
                        return _amexImage;
                    case CreditCardTypeType.Discover:
                        return _discoverImage;
                }
            }

            return _ccImage;
        }


        /// <summary>
        /// Input shorter than 8 characters after removing spaces is reported as valid, so ValidCard
        /// stays true while a short number is typed. From 8 characters on, the result is the Luhn
        /// check.
        /// </summary>
        private bool ShowCardError(string card)
        {
            var cardSanitized = card.Replace(" ", "");
            if (cardSanitized.Length < 8)
                return true;
            else
                return PassesLuhnTest(cardSanitized);
        }

        /// <summary>
        /// Standard Luhn check: starting from the rightmost digit, every second digit is doubled
        /// and 9 is subtracted when the result passes 9. For example, "18" keeps 8 and doubles 1 to
        /// 2, giving a total of 10, which passes. Any character other than a digit fails the
        /// check.
        /// </summary>
        private static bool PassesLuhnTest(string cardNumber)
        {
            cardNumber = cardNumber.Replace("-", "").Replace(" ", "");

            // Each character is parsed on its own, so a single letter rejects the whole number.
            int[] ints = new int[cardNumber.Length];

            for (int i = 0; i < cardNumber.Length; i++)
            {
                if (!int.TryParse(cardNumber.Substring(i, 1), out ints[i]))
                    return false;
            }

            int total = 0;

            bool alternate = false;
            for (int i = ints.Length - 1; i >= 0; i--)
            {
                int curDigit = ints[i];

                if (alternate)
                {
                    curDigit *= 2;

                    if (curDigit > 9)
                    {
                        curDigit = curDigit - 9;
                    }
                }

                total += curDigit;

                alternate = !alternate;
            }

            return total % 10 == 0;
        }


        /// <summary>
        /// The whole number must match the pattern, so a partial number yields null. When a match
        /// fails, every group reports no success, which also gives null.
        /// </summary>
        private static CreditCardTypeType? GetCardTypeFromNumber(string cardNum)
        {
            var cardTest = new Regex(CardRegex);

            var match = cardTest.Match(cardNum);

            var groups = match.Groups;

            // A group name is used only when the match succeeds. For example,
            // "5500-0000-0000-0004" succeeds on MasterCard.
            if (groups[CreditCardTypeType.Amex.ToString()].Success)
            {
                return CreditCardTypeType.Amex;
            }
            else if (groups[CreditCardTypeType.MasterCard.ToString()].Success)
            {
                return CreditCardTypeType.MasterCard;
            }
            else if (groups[CreditCardTypeType.Visa.ToString()].Success)
            {
                return CreditCardTypeType.Visa;
            }
            else if (groups[CreditCardTypeType.Discover.ToString()].Success)
            {
                return CreditCardTypeType.Discover;
            }

            return null;
        }

        /// <summary>
        /// Spaces are removed before matching. The number passes only if the group named after the
        /// given type matched and the Luhn check also succeeds.
        /// </summary>
        static bool IsCreditCardNumberValid(string cardNum, CreditCardTypeType? cardType)
        {
            var cardTest = new Regex(AddCreditCardPageViewModel.CardRegex);

            var match = cardTest.Match(cardNum.Replace(" ", ""));

            var groups = match.Groups;

            return groups[cardType.ToString()].Success && PassesLuhnTest(cardNum);
        }

        /// <summary>
        /// The type is detected first and then used to check the same number against that type's
        /// pattern.
        /// </summary>
        private static bool IsCreditCardNumberValid(string cardNum)
        {
            var creditCardType = GetCardTypeFromNumber(cardNum);
            return IsCreditCardNumberValid(cardNum, creditCardType);
        }
    }
}
