using Rensaria.Services.Abstractions;
using Rensaria.Services.Abstractions.Models;
using LorneTix.Passenger.ViewModels;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OffersPage : ContentPage
    {
    }
}
