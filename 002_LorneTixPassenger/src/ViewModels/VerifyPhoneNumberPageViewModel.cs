/*
 * Drives the phone verification step that serves both the registration and forgotten-password
 * paths. On first arrival it takes the AccountModel and starts a one-second countdown. If the
 * minimum delay since the last request has passed, it requests a code at once. The countdown keeps
 * CanSendCode and the resend label current until sending is allowed again. A six-character code is
 * checked with the account service, after which the page is marked verified and moves on with the
 * account. Leaving the page stops the countdown, and coming back restarts it from the stored
 * request time.
 */
using System;
using System.Globalization;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Exceptions;
using Rensaria.Services.Internals;
using LorneTix.Passenger.Models;
using LorneTix.Passenger.Services;
using LorneTix.Passenger.Views.Popups;
using Matcha.Validation;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using LorneTix.Passenger.ViewModels.Base;
using LorneTix.Passenger.ViewModels.Registration;

namespace LorneTix.Passenger.ViewModels
{
    public class VerifyPhoneNumberPageViewModel : ViewModelBase
    {
        private bool _canSendCode;
        private string _phoneNumber;
        private string _verificationCode;
        private IDisposable _subscription;
        private string _resendCodeText;
        private const string RESEND_CODE = "RESEND CODE";
        /// <summary>
        /// This object holds state for the whole flow. Each send updates RequestId and
        /// VerificationRequested, and Code is filled in after a successful check, before the object
        /// is passed on.
        /// </summary>
        private AccountModel _accountModel;
        /// <summary>
        /// Stays null until a check succeeds and is then true. VerifyPinCustomRule reads it through
        /// IsVerified.
        /// </summary>
        private bool? _verified;
        private readonly IAccountService _accountService;

        public string VerificationCode
        {
            get => _verificationCode;
            set => SetProperty(ref _verificationCode, value);
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set => SetProperty(ref _phoneNumber, value);
        }

        public bool CanSendCode
        {
            get => _canSendCode;
            set => SetProperty(ref _canSendCode, value);
        }

        public string ResendCodeText
        {
            get => _resendCodeText;
            set => SetProperty(ref _resendCodeText, value);
        }

        public DelegateCommand SendCodeCommand { get; }

        public DelegateCommand SubmitCodeCommand { get; }
        public ValidationService<VerifyPhoneNumberPageViewModel> ValidationService { get; }      
        public VerifyPinCustomRule VerifyPinCustomRule { get; }

        public VerifyPhoneNumberPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ISettingsService settingsService, IAccountService accountService)
           : base(navigationService, pageDialogService, settingsService)
        {
           _accountService = accountService;
           ValidationService = new ValidationService<VerifyPhoneNumberPageViewModel>(this, validateOnPropertyChanged: false);
           // The rule reads IsVerified through a delegate, so it sees the value _verified holds
           // when validation runs, not the value at construction.
           VerifyPinCustomRule = ValidationService.Add<VerifyPinCustomRule>(e => new VerifyPinCustomRule(nameof(VerificationCode), () => IsVerified()));

            // CanSendCode starts false and only the timer ticks set it, so the button stays
            // disabled until a tick finds that the delay has passed.
            SendCodeCommand = new DelegateCommand(async () => await SafeExecuteAsync(SendCodeAsync),
                () => !IsBusy && CanSendCode).ObservesProperty(() => CanSendCode).ObservesProperty(() => IsBusy);

            SubmitCodeCommand = new DelegateCommand(async () => await SafeExecuteAsync(SubmitCodeAsync),
               CanSubmit).ObservesProperty(() => IsBusy).ObservesProperty(() => VerificationCode);

            ResendCodeText = RESEND_CODE;
            IsBusy = false;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            var navigationMode = parameters.GetNavigationMode();
            // Coming back to this page keeps the existing account and request, and the countdown
            // starts again from them. No new code is sent.
            if (navigationMode == NavigationMode.Back)
            {
                CreateTimerSubscription();
                return;
            }

            _accountModel = parameters.GetValue<AccountModel>(nameof(AccountModel));
            // The reason decides both the request that is sent and the page reached after a
            // successful check, so an account without one is rejected.
            if (_accountModel == null || !_accountModel.VerifyRequestReason.HasValue)
            {
                throw new ArgumentException(nameof(AccountModel));
            }

            PhoneNumber = _accountModel.PhoneNumber ;
            
            CreateTimerSubscription();

            if (CheckIfCanSendCode(DateTimeOffset.UtcNow))
            {
                // This runs right after the same delay check, before any timer tick has updated
                // CanSendCode. SendCodeAsync also repeats the check itself.
                SendCodeCommand.Execute();
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // The countdown stops while the page is left, and starts again on the way back.
            _subscription?.Dispose();
            _subscription = null;
        }

        private async Task SendCodeAsync()
        {
            var now = DateTimeOffset.UtcNow;
            if (!CheckIfCanSendCode(now))
            {
                // Example: if the minimum delay were 2 minutes and 30 seconds had passed,
                // remainingTime would be 1:30. The message would then say 1 minute(s), because
                // only the whole-minute part is shown.
                var remainingTime = AccountModel.MinSendCodeDelay - (now - _accountModel.VerificationRequested);
                await DialogPopup.ShowWarning("Info",$"You must wait for {remainingTime.Minutes} minute(s) before requesting a new code.", "Ok");
                return;
            }

            // The previous RequestId is sent along with the number and reason. The RequestId in
            // the reply replaces it, and the request time is reset to now, which restarts the
            // countdown.
            var res = await _accountService.VerifyRequest(new VerifyRequestBindingModel
            {
                CountryCode = _accountModel.CountryCode,
                PhoneNumber =  _accountModel.PhoneNumber,
                Reason = _accountModel.VerifyRequestReason.Value,
                RequestId = _accountModel.RequestId
            });

            _accountModel.RequestId = res.RequestId;
            _accountModel.VerificationRequested = DateTimeOffset.UtcNow;

            CreateTimerSubscription();
        }

        private void CreateTimerSubscription()
        {
            if (_subscription != null)
            {
                _subscription.Dispose();
                _subscription = null;
            }

            // Interval ticks arrive on a background scheduler and are posted to the UI thread,
            // where the subscription is also replaced.
            _subscription = Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ => Device.BeginInvokeOnMainThread(() =>
            {
                var utcNow = DateTimeOffset.UtcNow;
                CanSendCode = CheckIfCanSendCode(utcNow);

                if (!CanSendCode)
                {
                    // Example: with 45 seconds of the delay left, the label reads "RESEND CODE
                    // 00:45". The invariant culture keeps that format the same on every device.
                    var remainingTime = AccountModel.MinSendCodeDelay - (utcNow - _accountModel.VerificationRequested);
                    ResendCodeText = $"{RESEND_CODE} {remainingTime.ToString(@"mm\:ss", CultureInfo.InvariantCulture)}";
                }
                else
                {
                    ResendCodeText = RESEND_CODE;
                    // Once sending is allowed, the timer disposes itself from inside its own tick
                    // and leaves the plain label.
                    _subscription?.Dispose();
                    _subscription = null;
                }
            }));
        }

        private bool CheckIfCanSendCode(DateTimeOffset utcNow)
        {
            return _accountModel.CanSendCode(utcNow, AccountModel.MinSendCodeDelay);
        }

        private bool CanSubmit()
        {
            // Exactly six characters are needed, so "12345" fails and "123456" passes. Only the
            // length is counted; the characters are not checked for digits.
            return !string.IsNullOrWhiteSpace(VerificationCode)  && VerificationCode.Length == 6;
        }

        private async Task SubmitCodeAsync()
        {
            if (!CanSubmit())
            {
                return;
            }

            try
            {
                await _accountService.VerifyCheck(new VerifyCheckBindingModel
                {
                    RequestId = _accountModel.RequestId,
                    Code = VerificationCode,
                    Reason = _accountModel.VerifyRequestReason.Value
                });
            }
            catch (BusinessException e)
            {
                // The first status code shown here leaves the user on the page to try again. The
                // second shows a warning and returns to the root with "reset" set to "True". Any
                // other business error is rethrown.
                if (string.CompareOrdinal(e.StatusCode,"NEXMO_16") == 0)
                {
                    await DialogPopup.ShowWarning("Wrong verification number", null, "Ok");
                    return;
                }

                if (string.CompareOrdinal(e.StatusCode, "NEXMO_17") == 0)
                {
                    await DialogPopup.ShowWarning("The wrong code was provided too many times", null, "Ok");
                    await NavigationService.GoBackToRootAsync(new NavigationParameters
                    {
                        { "reset", bool.TrueString }
                    });
                    return;
                }

                throw;
            }

            _verified = true;
            _accountModel.Code = VerificationCode;

            // A forgotten-password reason leads to the reset-password page, and any other reason
            // leads to the registration email page. The leading ../ makes the target replace this
            // page instead of stacking on top of it.
            var navigationTarget = _accountModel.VerifyRequestReason == VerifyRequestReason.ForgotPassword
                ? $"../{NavigationHelper.PageOfViewModel<ResetPasswordPageViewModel>()}"
                : $"../{NavigationHelper.PageOfViewModel<RegistrationEmailPageViewModel>()}";
           
            await NavigationService.SafeNavigateAsync(navigationTarget, new NavigationParameters
            {
                {nameof(AccountModel), _accountModel}
            });
        }

        private  bool? IsVerified()
        {
            return _verified;
        }
    }
}
