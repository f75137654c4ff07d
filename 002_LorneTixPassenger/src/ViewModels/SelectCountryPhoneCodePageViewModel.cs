/*
 * Builds the searchable, grouped list of countries for choosing a phone dialling code. Arriving on
 * the page and every change to SearchTerm run RefreshListCommand. That command filters
 * CountryPhoneCodes.Codes by prefix and splits the matches into a top group and a group for the
 * rest. Tapping an item goes back with that country as the "country" parameter, while setting
 * SelectedCountry only goes back. IsRefreshing blocks both back paths while a refresh is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Rensaria.Services.Abstractions;
using Rensaria.Services.Exceptions;
using Rensaria.Services.Internals;
using MvvmHelpers;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using LorneTix.Passenger.Services;
using static LorneTix.Passenger.Services.CountryPhoneCodes;
using LorneTix.Passenger.ViewModels.Base;
using LorneTix.Passenger.Views.Popups;
using Xamarin.Forms;
 
namespace LorneTix.Passenger.ViewModels
{
    public class SelectCountryPhoneCodePageViewModel : ViewModelBase
    {
        private bool _isRefreshing;
        private string _searchTerm;
        private Info _selectedCountry;
        public string SearchTerm
        {
            get => _searchTerm;
            // The refresh runs on every change to the search text, including clearing it, which
            // brings back the full list.
            set => SetProperty(ref _searchTerm, value, () => RefreshListCommand.Execute()); }

        public Info SelectedCountry
        {
            get => _selectedCountry;
            set => SetProperty(ref _selectedCountry, value, () => BackCommand.Execute());
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        /// <summary>
        /// Only the keys are read, through ContainsKey, and the bool values play no part. Countries
        /// listed here form group "0", which comes before all others.
        /// </summary>
        private readonly Dictionary<string, bool> _topCountryCodes = new Dictionary<string, bool>()
        {
            { "AU", true},
            { "CH", true},
            { "DE", true},
            { "ES", true},
            { "FR", true},
            { "GB", true},
            { "GR", true},
            { "IN", true},
            { "IT", true},
            { "NL", true},
            { "RU", true},
            { "US", true}
        };

        public DelegateCommand BackCommand { get; }
        public DelegateCommand RefreshListCommand { get; }
        public DelegateCommand<Info> ItemTappedCommand { get; }

        public ObservableRangeCollection<Grouping<string, Info>> Countries { get; }

        public SelectCountryPhoneCodePageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, ISettingsService settingsService) : base(navigationService, pageDialogService, settingsService)
        {
            // ObservesProperty re-evaluates the can-execute check whenever IsRefreshing changes,
            // so back navigation stays disabled until the list has been rebuilt.
            BackCommand = new DelegateCommand(async () => await NavigationService.GoBackAsync(), () => !IsRefreshing).ObservesProperty(() => IsRefreshing);

            RefreshListCommand = new DelegateCommand(async () => await RefreshList().ConfigureAwait(false));

            ItemTappedCommand = new DelegateCommand<Info>(async x =>
            {
                await NavigationService.GoBackAsync(new NavigationParameters
                {
                    {"country", x}
                });
            }, x => !IsRefreshing).ObservesProperty(() => IsRefreshing);

            Countries = new ObservableRangeCollection<Grouping<string, Info>>();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            RefreshListCommand.Execute();
        }
                
        private async Task RefreshList()
        {
            try
            {
                IsRefreshing = true;

                // Each refresh starts from a fresh copy of the full code set instead of narrowing
                // the previous result. For example, the term "gr" keeps entries whose ISO code or
                // country name starts with "gr" in any case.
                var list = CountryPhoneCodes.Codes.ToList();
                if (!string.IsNullOrWhiteSpace(SearchTerm))
                {
                    list = list.Where(x => x.IsoCode.StartsWith(SearchTerm, StringComparison.OrdinalIgnoreCase) ||
                                           x.CountryName.StartsWith(SearchTerm, StringComparison.OrdinalIgnoreCase))
                        .ToList();
                }

                var topCountries = list.Where(x => _topCountryCodes.ContainsKey(x.IsoCode)).ToList();

                var groups = new List<Grouping<string, Info>>();
                if (topCountries.Count > 0)
                {
                    // The group keys "0" and "1" put the top countries first, and each group is
                    // sorted by country name on its own. An empty group is left out, so a search
                    // that matches no top country yields only group "1".
                    groups.Add(new Grouping<string, Info>("0", topCountries.OrderBy(x => x.CountryName)));
                }

                var otherCountries = list.Except(topCountries).ToList();
                if (otherCountries.Count > 0)
                {
                    groups.Add(new Grouping<string, Info>("1", otherCountries.OrderBy(x => x.CountryName)));
                }

                // ReplaceRange swaps the whole contents in one step instead of raising a change
                // for each group.
                Countries.ReplaceRange(groups);

            }
            catch (Exception ex)
            {
                await DialogPopup.ShowError("Error: " + GetType().Name, ex.Message, "OK");
                // The error is shown and then rethrown, and the finally block still clears
                // IsRefreshing so the back commands work again.
                throw;
            }
            finally
            {
                IsRefreshing = false;
            }
        }
    }
}
