/*
 * Backs the passenger profile page, which has three states: viewing, editing name, email and
 * photo, and changing the password, which is entered from editing. RefreshProfileAsync loads the
 * profile into _userProfile, and RefreshFromUserProfile copies it into the bindable fields.
 * IsDirty compares those fields against _userProfile and gates ApplyChangesCommand. Two validation
 * services check the password fields and the name and email fields, and their change events raise
 * IsDirty again. Saving, photo upload and sign-out go through the account and passenger services,
 * and saves publish RefreshProfileEvent.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Internals;
using LorneTix.Passenger.Events;
using LorneTix.Passenger.Services;
using static LorneTix.Passenger.Services.CountryPhoneCodes;
using LorneTix.Passenger.ViewModels.Base;
using FFImageLoading;
using FFImageLoading.Cache;
using Matcha.Validation;
using PhoneNumbers;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace LorneTix.Passenger.ViewModels
{
    public class ProfilePageViewModel : ViewModelBase
    {
        #region Data Properties

        private string _firstName;
        private string _lastName;
        private decimal _rating;
        private string _profileImage;
        private string _email;
        private string _phoneNumber;
        private string _countryCode;
        /// <summary>
        /// Set from the stored phone country code in RefreshFromUserProfile, and null when no entry
        /// matches.
        /// </summary>
        private Info _selectedCountry;
        private bool _isInEditMode;
        private bool _isInPasswordMode;
        private string _currentPassword;
        private string _newPassword;
        private string _confirmPassword;
        private string _name;
        private bool _showPassword;
        private bool _showPasswordConfirm;
        private UserProfileViewModel _userProfile;

        private readonly IEventAggregator _eventAggregator;
        private readonly PassengerService _passengerService;
        private readonly IAccountService _accountService;
        private readonly IAuthenticationService _authenticationService;

        /// <summary>
        /// Shown when the profile has no photo URL; IsDirty counts it as an unchanged photo.
        /// </summary>
        private const string DefaultClientAvatar = "client_default_avatar_white.png";

        public bool HasChanges { get; }



        #endregion

        #region Display Properties

        public bool IsInEditMode
        {
            get => _isInEditMode;
            // SetProperty runs ChangeEditMode only when the value actually changes, which updates
            // the button caption and the computed label color together.
            set => SetProperty(ref _isInEditMode, value, ChangeEditMode);
        }

        private void ChangeEditMode()
        {
            EditButtonText = IsInEditMode ? "Cancel" : "Edit";
            // SmallLabelColor is computed, so its binding refreshes only when it is notified here.
            RaisePropertyChanged(nameof(SmallLabelColor));
        }

        public Color SmallLabelColor => IsInEditMode
            ? (Color) Application.Current.Resources["BlueColor"]
            : Color.White;

        public string EditButtonText
        {
            get => _editButtonText;
            set => SetProperty(ref _editButtonText, value);
        }

        private string _editButtonText = "Edit";

        public bool IsInPasswordMode
        {
            get => _isInPasswordMode;
            set => SetProperty(ref _isInPasswordMode, value);
        }

        /// <summary>
        /// Computed from two flags and not notified by either setter; both toggle commands raise it
        /// by hand after they change a flag.
        /// </summary>
        public bool IsImageVisible => IsInEditMode && !IsInPasswordMode;

        public string ProfileImage
        {
            get => _profileImage;
            // Each editable field raises IsDirty, so its bindings and ApplyChangesCommand, which
            // observes IsDirty, are checked again on every change.
            set => SetProperty(ref _profileImage, value, () => RaisePropertyChanged(nameof(IsDirty)));
        }

        public string FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName, value, () => RaisePropertyChanged(nameof(IsDirty)));
        }

        /// <summary>
        /// Set only on refresh from the stored first name, which may be null, and not part of
        /// IsDirty, so it does not follow edits to FirstName.
        /// </summary>
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public decimal Rating
        {
            get => _rating;
            set => SetProperty(ref _rating, value);
        }

        public string LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName, value, () => RaisePropertyChanged(nameof(IsDirty)));
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value, () => RaisePropertyChanged(nameof(IsDirty)));
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set => SetProperty(ref _phoneNumber, value);
        }

        public string CountryCode
        {
            get => _countryCode;
            set => SetProperty(ref _countryCode, value);
        }

        public string CurrentPassword
        {
            get => _currentPassword;
            set => SetProperty(ref _currentPassword, value, () => RaisePropertyChanged(nameof(IsDirty)));
        }

        public string NewPassword
        {
            get => _newPassword;
            set => SetProperty(ref _newPassword, value, () => RaisePropertyChanged(nameof(IsDirty)));
        }

        public string ConfirmPassword
        {
            get => _confirmPassword;
            set => SetProperty(ref _confirmPassword, value, () => RaisePropertyChanged(nameof(IsDirty)));
        }

        public bool ShowPassword
        {
            get => _showPassword;
            // The icon follows the state: with the password shown it is "eye_hidden", and with it
            // hidden it is "eye_reveal", which matches the field's initial value.
            set => SetProperty(ref _showPassword, value, () => ShowHidePasswordImage = value ? "eye_hidden" : "eye_reveal");
        }

        public bool ShowPasswordConfirm
        {
            get => _showPasswordConfirm;
            set => SetProperty(ref _showPasswordConfirm, value,
                () => ShowHidePasswordConfirmImage = value ? "eye_hidden" : "eye_reveal");
        }

        private string _showHidePasswordImage = "eye_reveal";

        public string ShowHidePasswordImage
        {
            get => _showHidePasswordImage;
            set => SetProperty(ref _showHidePasswordImage, value);
        }

        private string _showHidePasswordConfirmImage = "eye_reveal";

        public string ShowHidePasswordConfirmImage
        {
            get => _showHidePasswordConfirmImage;
            set => SetProperty(ref _showHidePasswordConfirmImage, value);
        }

        #endregion

        #region Commands

        /// <summary>
        /// The parameter is passed to RefreshProfileAsync as useLocal, where null is treated as
        /// true.
        /// </summary>
        public DelegateCommand<bool?> RefreshProfileCommand { get; }
        public DelegateCommand SelectCountryCodeCommand { get; }
        public DelegateCommand ToggleEditCommand { get; }
        public DelegateCommand ChangePhotoCommand { get; }
        public DelegateCommand ApplyChangesCommand { get; }
        public DelegateCommand ToggleChangePasswordCommand { get; }
        public DelegateCommand TogglePasswordConfirmVisibilityCommand { get; }
        public DelegateCommand GoBackCommand { get; }
        public DelegateCommand TogglePasswordVisibilityCommand { get; }
        public DelegateCommand<View> FocusCommand { get; }
        public DelegateCommand SignOutCommand { get; }

        #endregion

        #region Services

        /// <summary>
        /// Covers the password form: NewPassword must have at least 6 characters, ConfirmPassword
        /// must match NewPassword and CurrentPassword must not be empty.
        /// </summary>
        public ValidationService<ProfilePageViewModel> PasswordValidationService { get; }

        public MinLengthRule MinLengthPasswordRule { get; }
        public ConfirmPasswordRule ConfirmPasswordRule { get; }

        public IsNotNullOrEmptyRule NullRule { get; }

        /// <summary>
        /// Besides the email rule it also holds the FirstName and LastName not-empty rules, so
        /// IsDirty stays false while either name is blank.
        /// </summary>
        public ValidationService<ProfilePageViewModel> EmailValidationService { get; }
        public CustomEmailRule EmailRule { get; }

        public IsNotNullOrEmptyRule NameNullRule { get; }
        public IsNotNullOrEmptyRule SurnameNullRule { get; }

        public bool IsDirty
        {
            get
            {
                // In password mode there is no stored value to compare against, so "dirty" means
                // that all three password rules pass.
                if (IsInPasswordMode)
                {
                    return PasswordValidationService.IsValid;
                }

                // Example: the profile loads with FirstName "Ann"; editing it to "Anna" makes the
                // bracketed equality false, so IsDirty is true as long as the name and email rules
                // pass, and typing "Ann" back makes it false again. The default avatar counts as
                // the stored photo because RefreshFromUserProfile puts it in place of a blank
                // PhotoUrl.
                return !((ProfileImage == DefaultClientAvatar || _userProfile?.PhotoUrl == ProfileImage) && 
                         _userProfile?.FirstName == FirstName &&
                         _userProfile?.LastName == LastName &&
                         _userProfile?.Email == Email)
                         && EmailValidationService.IsValid;
            }
        }

        #endregion

        public ProfilePageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ISettingsService settingsService,
            IEventAggregator eventAggregator,
            PassengerService passengerService,
            IAccountService accountService,
            IAuthenticationService authenticationService)
            : base(navigationService, pageDialogService, settingsService)
        {
            _eventAggregator = eventAggregator;
            _passengerService = passengerService;
            _accountService = accountService;
            _authenticationService = authenticationService;

            // Because the lambdas are async, Execute returns before the work finishes, and callers
            // do not wait for it.
            RefreshProfileCommand = new DelegateCommand<bool?>(async (useLocal) => await RefreshProfileAsync(useLocal));
            SelectCountryCodeCommand = new DelegateCommand(() =>
            {
                NavigationService.NavigateAsync("SelectCountryPhoneCode");
            });
            ToggleEditCommand = new DelegateCommand(async () =>
            {
                // While both modes are on, this button acts as back, and in that state GoBack only
                // turns password mode off and stays in edit mode.
                if (IsInEditMode && IsInPasswordMode)
                {
                    GoBackCommand.Execute();
                }
                else
                {
                    if (IsDirty)
                    {
                        var proceed = await PageDialogService.DisplayAlertAsync("Profile", "Changes will be lost. Do you want to continue ?",
                            "Yes", "No");

                        if (!proceed)
                        {
                            return;
                        }
                    }

                    IsInEditMode = !IsInEditMode;
                    // Reloading with useLocal set to true overwrites every edited field with the
                    // stored values, so entering and cancelling edit mode both start from the
                    // saved profile.
                    RefreshProfileCommand.Execute(true);
                }

                RaisePropertyChanged(nameof(IsImageVisible));
            });

            ToggleChangePasswordCommand = new DelegateCommand(() =>
            {
                IsInPasswordMode = !IsInPasswordMode;
                RaisePropertyChanged(nameof(IsDirty));
                RaisePropertyChanged(nameof(IsImageVisible));
            });
            // ObservesProperty checks CanExecute again whenever the named properties raise change
            // notifications, which is why so many setters raise IsDirty.
            ChangePhotoCommand = new DelegateCommand(async () => await ChangePhoto(), () => !IsBusy && IsInEditMode)
                .ObservesProperty(() => IsBusy)
                .ObservesProperty(() => IsInEditMode);
            ApplyChangesCommand = new DelegateCommand(async () => await SafeExecuteAsync(ApplyChangesAsync), () => !IsBusy && IsDirty)
                .ObservesProperty(() => IsBusy).ObservesProperty(() => IsDirty);
            GoBackCommand = new DelegateCommand(async () => await SafeExecuteAsync(GoBackAsync));
            FocusCommand = new DelegateCommand<View>(view => view?.Focus());
            TogglePasswordVisibilityCommand = new DelegateCommand(() => ShowPassword = !ShowPassword);
            TogglePasswordConfirmVisibilityCommand = new DelegateCommand(() => ShowPasswordConfirm = !ShowPasswordConfirm);

            SignOutCommand = new DelegateCommand(async () => await SafeExecuteAsync(LogoutAsync));

            PasswordValidationService = new ValidationService<ProfilePageViewModel>(this);
            // ConfirmPasswordRule reads NewPassword through a lambda, so each check compares
            // against the current value and not the value at construction.
            MinLengthPasswordRule = PasswordValidationService.Add(e => new MinLengthRule(nameof(NewPassword), 6));
            ConfirmPasswordRule = PasswordValidationService.Add(e => new ConfirmPasswordRule(nameof(ConfirmPassword), () => NewPassword));
            NullRule = PasswordValidationService.Add(e => new IsNotNullOrEmptyRule(nameof(CurrentPassword)));

            EmailValidationService = new ValidationService<ProfilePageViewModel>(this);
            EmailRule = EmailValidationService.Add(e => new CustomEmailRule(nameof(Email)));
            NameNullRule = EmailValidationService.Add(e => new IsNotNullOrEmptyRule(nameof(FirstName)));
            SurnameNullRule = EmailValidationService.Add(e => new IsNotNullOrEmptyRule(nameof(LastName)));
            // The rules are checked after the setters raise IsDirty, so it is raised again when
            // their result changes.
            PasswordValidationService.PropertyChanged += (s, e) => RaisePropertyChanged(nameof(IsDirty));
            EmailValidationService.PropertyChanged += (s, e) => RaisePropertyChanged(nameof(IsDirty));
        }

        /// <summary>
        /// Unwinds one level per call: first password mode, then edit mode, and only from plain
        /// view mode does it navigate away from the page.
        /// </summary>
        private async Task GoBackAsync()
        {
            if (IsInPasswordMode)
            {
                ToggleChangePasswordCommand.Execute();
            }
            else if (IsInEditMode)
            {
                // Leaving edit mode asks once, in the toggle, before dropping unsaved changes.
                ToggleEditCommand.Execute();
            }
            else
            {
                await NavigationService.GoBackAsync();
            }
        }

        private async Task ApplyChangesAsync()
        {
            if (IsInPasswordMode)
            {
                // Only the password form is sent on this path; the profile is not reloaded and no
                // event is published.
                await _accountService.ChangePassword(new ChangePasswordBindingModel()
                {
                    OldPassword = CurrentPassword,
                    NewPassword = NewPassword,
                    ConfirmPassword = ConfirmPassword
                });
            }
            else
            {
                // Fields that this page does not edit are copied from _userProfile, so the update
                // sends them back unchanged.
                await _accountService.UpdateProfile(new UpdateProfileViewModel
                {
                    FirstName = FirstName,
                    Surname = LastName,
                    Email = Email,
                    Address = _userProfile.Address,
                    PhoneNumberCountryCode = _userProfile.PhoneNumberCountryCode,
                    PhoneNumber = _userProfile.PhoneNumber,
                    DateOfBirth = _userProfile.DateOfBirth,
                    Gender = (long) _userProfile.Gender
                });

                // Reloading with useLocal false makes _userProfile match the saved data, so
                // IsDirty turns false and the GoBackAsync call below leaves edit mode without the
                // discard prompt.
                await RefreshProfileAsync(false);
                // Publishes RefreshProfileEvent with true so that its subscribers can react to the
                // saved profile.
                _eventAggregator.GetEvent<RefreshProfileEvent>().Publish(true);
            }

            // Leaves whichever of password mode or edit mode is active.
            await GoBackAsync();
        }

        private async Task ChangePhoto()
        {
            try
            {
                // Initialize has to finish before the camera capability checks and the pick or
                // take calls below.
                await CrossMedia.Current.Initialize();
                var answer = await UserDialogs.Instance.ActionSheetAsync("Choose from File or take Photo ?", "Cancel", null,
                    null, "File", "Photo");
                if (answer == "Cancel")
                {
                    return;
                }

                MediaFile file;

                // Any answer other than "Cancel" or "File" is handled as the camera choice.
                if (answer == "File") //From gallery
                {
                    file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions());
                }
                else //From camera
                {
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await UserDialogs.Instance.AlertAsync("No camera available.", "Error", "Ok");
                        return;
                    }

                    file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());
                }

                if (file == null)
                {
                    return; //The user cancelled
                }

                // The stream stays open until the upload finishes and is disposed when the block
                // ends.
                using (var fs = file.GetStream())
                {
                    IsBusy = true;

                    var fileName = Path.GetFileName(file.Path);

                    if (Device.RuntimePlatform == Device.iOS)
                    {
                       ProfileImage = "file://" + file.Path;
                    }
                    else
                    {
                        ProfileImage = file.Path;
                    }

                    var url = await _accountService.UploadProfilePhoto(fs, fileName);
                    // The returned URL can be the same as one already cached, so its entry is
                    // dropped from every cache layer to force the new photo to load.
                    await ImageService.Instance.InvalidateCacheEntryAsync(url, CacheType.All);
                    ProfileImage = url;

                    _eventAggregator.GetEvent<RefreshProfileEvent>().Publish(true);
                }
            }
            catch (Exception ex)
            {
                // A failure in picking, capture, upload or cache invalidation is shown with its
                // message, and any local preview already set stays in ProfileImage.
                await Views.Popups.DialogPopup.ShowError("Error", ex.Message, "Ok", null);
            }
            finally
            {
                // Runs on every exit, including the early returns, so IsBusy is reset on each
                // path.
                IsBusy = false;
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Passing false as useLocal asks for a fresh profile each time the page is shown.
            RefreshProfileCommand.Execute(false);
        }

        private async Task RefreshProfileAsync(bool? useLocal)
        {
            // A null argument falls back to true.
            _userProfile = await _accountService.GetUserProfile(useLocal ?? true);

            if (_userProfile == null)
            {
                // Throwing here stops the refresh before any bound field is changed.
                throw new NullReferenceException($"{nameof(_userProfile)} can not be null.");
            }

            RefreshFromUserProfile();
        }

        internal void RefreshFromUserProfile()
        {
            _userProfile.Address =
                !string.IsNullOrWhiteSpace(_userProfile.Address) ? _userProfile.Address : "(not provided)";

            // A blank photo URL falls back to the bundled default avatar.
            ProfileImage = !string.IsNullOrWhiteSpace(_userProfile.PhotoUrl)
                ? _userProfile.PhotoUrl
                : DefaultClientAvatar;

            Name = _userProfile.FirstName;
            // Only FirstName gets a placeholder; Name, LastName and Email take the stored values
            // as they are, including null.
            FirstName = _userProfile.FirstName ?? "Unknown";
            // A profile without a client profile gets a rating of 0.
            Rating = _userProfile.ClientProfile?.Rating ?? default;
            Email = _userProfile.Email;
            LastName = _userProfile.LastName;
            PhoneNumber = _userProfile.PhoneNumber;
            CountryCode = _userProfile.PhoneNumberCountryCode;
            // The first character of the country code is dropped before looking up the country,
            // e.g. "+44" gives "44". A null, empty or unknown code leaves no country selected.
            SelectedCountry = CountryPhoneCodes.Codes.FirstOrDefault(x => CountryCode?.Length > 0 && x.PhoneCode == CountryCode.Substring(1));

            // Each setter above raised IsDirty while the other fields still held old values; this
            // last notification checks it again with all fields in place.
            RaisePropertyChanged(nameof(IsDirty));
        }

        public Info SelectedCountry
        {
            get => _selectedCountry;
            set => SetProperty(ref _selectedCountry, value);
        }

        /// <summary>
        /// Clears local passenger data first, then ends the session, then navigates to the welcome
        /// page.
        /// </summary>
        private async Task LogoutAsync()
        {
            await _passengerService.ClearLocalData();
            _authenticationService.Logout();
            await NavigationService.NavigateToWelcomePageAsync();
        }
    }
}
