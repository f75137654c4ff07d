/*
 * Derives a page name by deleting every "ViewModel" in the view model's type name, so
 * LoginViewModel gives Login.
 */
using System;
using LorneTix.Passenger.ViewModels.Base;
using Prism.Navigation;

namespace LorneTix.Passenger.Services
{
    public static class NavigationHelper
    {
        public static string PageOfViewModel<TViewModel>() where TViewModel : ViewModelBase
        {
            return typeof(TViewModel).Name.Replace("ViewModel", "");
        }
    }
}
