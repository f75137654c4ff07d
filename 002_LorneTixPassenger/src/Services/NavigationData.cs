/*
 * Plain holder of a navigation kind, a target URI, parameters and any exception, with no behavior.
 */
using System;
using Prism.Navigation;

namespace LorneTix.Passenger.Services
{
    public class NavigationData
    {
        public NavigationDataType Type { get; set; }

        public Uri Uri { get; set; }

        public NavigationParameters Parameters { get; set; }

        public Exception Exception { get; set; }
    }
}
