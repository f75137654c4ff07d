/*
 * Turns payment-method data from the service layer into bindable display items, each carrying a
 * type string plus the name, image, icon glyph and font family to show. The static factories build
 * items from a service model, a card, a PayPal account or an exception. SetIconAndFontForBrand
 * picks the brand glyph for card items. The type string decides both PaymentMethodType and where
 * IsDefault is stored, so Type and CardInfo should be in place before IsDefault is read or
 * written.
 */
using System;

using Prism.Mvvm;

using Rensaria.Services.Abstractions.Models;


using Rensaria.Services.Abstractions;

namespace LorneTix.Passenger.Models
{
    public class PaymentMethodViewModel : BindableBase
    {
        /// <summary>
        /// Shared placeholder instance whose Type "(none)" maps to Unknown; IsEnabled stays false,
        /// and because it is static, an IsDefault or DeleteEnabled change made on it is seen by
        /// every user of Empty.
        /// </summary>
        public static readonly PaymentMethodViewModel Empty = new PaymentMethodViewModel
        {
            Type = "(none)",
            Name = "Add Payment",
            Image = "creditcard.png",
            Icon = "\uf09d",
            FontFamily = Services.FontAwesomeHelper.GetFontFamily("Solid", Xamarin.Forms.Device.RuntimePlatform),
        };

        /// <summary>
        /// Backing store for IsDefault, used only when the item is not a CreditCard with CardInfo.
        /// </summary>
        bool _isDefault;

        public string Type { get; private set; }
        public CardViewModel CardInfo { get; private set; }
        public PayPalInfoViewModel PayPalInfo { get; private set; }
        public string Name { get; private set; }
        /// <summary>
        /// For a CreditCard with CardInfo the flag lives on CardInfo, so reads and writes go
        /// through it; every other item uses _isDefault. The setter raises a change notification
        /// even when the value is unchanged.
        /// </summary>
        public bool IsDefault 
        {
            get
            {
                if (Type == "CreditCard" && CardInfo != null)
                {
                    return CardInfo.IsDefault;
                }
                else
                {
                    return _isDefault;
                }   
            }

            set
            {
                if (Type == "CreditCard" && CardInfo != null)
                {
                    CardInfo.IsDefault = value;
                }
                else
                {
                    _isDefault = value;
                }

                RaisePropertyChanged(nameof(IsDefault));
            }
        }

        public string FontFamily { get; private set; }
        public string Icon { get; private set; }

        public string Image { get; private set; }
        /// <summary>
        /// Plain auto-property with no change notification, unlike IsDefault and DeleteEnabled; of
        /// the factories, only CreateFromServiceModel sets it to true.
        /// </summary>
        public bool IsEnabled { get; set; }

        private bool _deleteEnabled = true;

        /// <summary>
        /// Whether the wallet offers to delete this method; off while its deletion runs.
        /// </summary>
        public bool DeleteEnabled
        {
            get => _deleteEnabled;
            set => SetProperty(ref _deleteEnabled, value);
        }

        /// <summary>
        /// Exact, case-sensitive match on Type. Null, "(none)" or any other text maps to Unknown.
        /// </summary>
        public PaymentMethodExtended PaymentMethodType
        {
            get
            {
                if (Type == "Cash")
                {
                    return PaymentMethodExtended.Cash;  
                }
                else if (Type == "CreditCard")
                {
                    return PaymentMethodExtended.CreditCard;
                }
                else if (Type == "PayPal")
                {
                    return PaymentMethodExtended.PayPal;
                }
                else
                {
                    return PaymentMethodExtended.Unknown;
                }
            }
        }

        /// <summary>
        /// Starts from generic card defaults and a placeholder name, then refines them by exact
        /// Type: Cash, CreditCard with CardInfo, or PayPal with PayPalInfo. A CreditCard or PayPal
        /// type whose detail object is null, and any other type string, keep the defaults.
        /// </summary>
        public static PaymentMethodViewModel CreateFromServiceModel(Rensaria.Services.Abstractions.Models.PaymentMethodViewModel serviceModel)
        {
            var paymentMethodModel = new PaymentMethodViewModel
            {
                Type = serviceModel.Type,
                Name = "????",
                Image = "creditcard.png",
                Icon = "\uf09d",
                IsEnabled = true,
                FontFamily = LorneTix.Passenger.Services.FontAwesomeHelper.GetFontFamily("Solid", Xamarin.Forms.Device.RuntimePlatform),
            };

            if (paymentMethodModel.Type == "Cash")
            {
                paymentMethodModel.Name = "Cash";
                paymentMethodModel.Image = "cash.png";
                paymentMethodModel.FontFamily = LorneTix.Passenger.Services.FontAwesomeHelper.GetFontFamily("Solid", Xamarin.Forms.Device.RuntimePlatform);
                paymentMethodModel.Icon = "\uf0d6";
            }
            else if (paymentMethodModel.Type == "CreditCard" && serviceModel.CardInfo != null)
            {
                // The card fields are copied into a new CardViewModel, so from here on IsDefault
                // reads and writes this new object, not the service model's card.
                paymentMethodModel.CardInfo = new CardViewModel
                {
                    Id = serviceModel.CardInfo.Id,
                    Brand = serviceModel.CardInfo.Brand,
                    Funding = serviceModel.CardInfo.Funding,
                    IsDefault = serviceModel.CardInfo.IsDefault,
                    Last4 = serviceModel.CardInfo.Last4
                };

                // For example, Last4 "4242" gives the name "**** 4242".
                paymentMethodModel.Name = "**** " + paymentMethodModel.CardInfo.Last4;
                paymentMethodModel.Image = "creditcard.png";
                paymentMethodModel.FontFamily = LorneTix.Passenger.Services.FontAwesomeHelper.GetFontFamily("Brands", Xamarin.Forms.Device.RuntimePlatform);
                // Sets the font again, and replaces it with Solid when the brand is not one of the
                // recognised names.
                SetIconAndFontForBrand(paymentMethodModel, paymentMethodModel.CardInfo.Brand);
            }
            else if (paymentMethodModel.Type == "PayPal" && serviceModel.PayPalInfo != null)
            {
                paymentMethodModel.Name = serviceModel.PayPalInfo.Account;
                paymentMethodModel.Image = "paypal.png";
                paymentMethodModel.FontFamily = LorneTix.Passenger.Services.FontAwesomeHelper.GetFontFamily("Brands", Xamarin.Forms.Device.RuntimePlatform);
                paymentMethodModel.Icon = "\uf1f4";
            }

            return paymentMethodModel;
        }

        /// <summary>
        /// Puts the exception message in the name slot. With Type CreditCard and an empty CardInfo,
        /// IsDefault goes through that CardInfo; no icon or font is set.
        /// </summary>
        public static PaymentMethodViewModel Error(Exception exception)
        {
            return new PaymentMethodViewModel
            {
                Type = "CreditCard",
                CardInfo = new CardViewModel(),
                Name = exception.Message,
                Image = "creditcard.png",
            };
        }

        /// <summary>
        /// Stores the given card as CardInfo instead of copying its fields, so IsDefault reads and
        /// writes that card's flag.
        /// </summary>
        public static PaymentMethodViewModel FromCardViewModel(Rensaria.Services.Abstractions.Models.CardViewModel cardViewModel)
        {
            var paymentMethodModel = new PaymentMethodViewModel
            {
                Type = "CreditCard",
                CardInfo = cardViewModel,
                Name = "**** " + cardViewModel.Last4,
                Image = "creditcard.png",
            };

            SetIconAndFontForBrand(paymentMethodModel, paymentMethodModel.CardInfo.Brand);

            return paymentMethodModel;
        }

        /// <summary>
        /// Only display fields are set: Type stays null, so PaymentMethodType reports Unknown and
        /// IsDefault uses _isDefault.
        /// </summary>
        public static PaymentMethodViewModel FromPayPalViewModel(Rensaria.Services.Abstractions.Models.PayPalInfoViewModel payPalInfo)
        {
            return new PaymentMethodViewModel
            {
                Name = payPalInfo.Account,
                Image = "paypal.png",
                FontFamily = LorneTix.Passenger.Services.FontAwesomeHelper.GetFontFamily("Brands", Xamarin.Forms.Device.RuntimePlatform),
                Icon = "\uf1f4",
            };
        }

        /// <summary>
        /// Starts with the Brands font and keeps it for the six exact, case-sensitive brand names.
        /// Any other brand, null included, falls to the default case, which switches back to the
        /// Solid font and the generic card glyph.
        /// </summary>
        static void SetIconAndFontForBrand(PaymentMethodViewModel model, string brand)
        {
            model.FontFamily = LorneTix.Passenger.Services.FontAwesomeHelper.GetFontFamily("Brands", Xamarin.Forms.Device.RuntimePlatform); 

            switch(brand)
            {
                case "Visa":
                { 
                    model.Icon = "\uf1f0";
                    break;
                }

                case "MasterCard":
                {           
                    model.Icon = "\uf1f1";            
                    break;
                }

                case "JCB":
                {      
                    model.Icon = "\uf24b";            
                    break;
                }

                case "Discover":
                { 
                    model.Icon = "\uf1f2";           
                    break;
                }

                case "DinersClub":
                {
                    model.Icon = "\uf24c";
                    break;
                }

                case "AmericanExpress":
                {           
                    model.Icon = "\uf1f3";           
                    break;
                }

                default:
                {
                    model.FontFamily = LorneTix.Passenger.Services.FontAwesomeHelper.GetFontFamily("Solid", Xamarin.Forms.Device.RuntimePlatform);
                    model.Icon = "\uf09d";
                    break;
                }
            }
        }

    }
}
