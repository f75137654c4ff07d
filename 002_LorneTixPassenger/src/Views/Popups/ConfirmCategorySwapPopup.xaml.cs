/*
 * Shows a category's name, price and image in a popup and hands the accept and decline button
 * clicks to commands the caller assigns; the write-only properties push values straight into the
 * XAML controls.
 */
using Prism.Commands;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorneTix.Passenger.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmCategorySwapPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public string CategoryName
        {
            set
            {
                CategoryNameCtrl.Text = value;
            }
        }

        public string CategoryPrice
        {
            set
            {
                CategoryPriceCtrl.Text = value;
            }
        }

        public ImageSource CategoryImageSource
        {
            set
            {
                CategoryImageCtrl.Source = value;
            }
        }
        /// <summary>
        /// Set by the caller; when left null, the matching click handler does nothing.
        /// </summary>
        public DelegateCommand AcceptCommand { get; set; }
        public DelegateCommand DeclineCommand { get; set; }

        public ConfirmCategorySwapPopup()
        {
            // Creates the named controls that the property setters write into.
            InitializeComponent();
        }

        void OnAcceptButtonClicked(object sender, EventArgs e)
        {
            AcceptCommand?.Execute();
        }

        void OnDeclineButtonClicked(object sender, EventArgs e)
        {
            DeclineCommand?.Execute();
        }
    }
}
