/*
 * Holds icon font family names for iOS and Android plus one-character glyph strings, and picks the
 * family name that matches a style and platform. The Android names join a font file name and a
 * family name with '#', while the iOS names are the family name alone.
 */
namespace LorneTix.Passenger.Services
{
    public static class FontAwesomeHelper
    {
        public const string iOSSolid = "Font Awesome 5 Free";

        public const string iOSBrands = "Font Awesome 5 Brands";

        public const string AndroidSolid = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free-Solid-900";

        public const string AndroidBrands = "Font Awesome 5 Brands-Regular-400.otf#Font Awesome 5 Brands-Regular-400";

        /// <summary>
        /// Each glyph constant is a single private-use character and only shows as intended when
        /// rendered in one of the families above.
        /// </summary>
        public const string SolidCheck = "\uF00C";

        public const string SolidMoneyBill = "\uF0D6";

        public const string SolidCreditCard = "\uF09D";

        public const string SolidSpinner = "\uF110";

        public const string SolidCircle = "\uF111";

        public const string SolidStar = "\uF005";

        public const string Eye = "\uF06E";

        public const string EyeSlash = "\uF070";

        public const string Visa = "\uF1F0";

        public const string Jcb = "\uF24B";

        public const string DinersClub = "\uF24C";

        public const string MasterCard = "\uF1F1";

        public const string Discover = "\uF1F2";

        public const string AmericanExpress = "\uF1F3";

        public const string PayPal = "\uF1F4";

        /// <summary>
        /// Matching is exact and case-sensitive: only "Brands" picks the brand family and only
        /// "Android" picks the Android name. So ("Brands", "android") gives iOSBrands, and a null
        /// type gives a solid family.
        /// </summary>
        public static string GetFontFamily(string type, string platform)
        {
            switch (type)
            {
                case "Brands":
                    switch (platform)
                    {
                        case "Android":
                            return AndroidBrands;
                        default:
                            return iOSBrands;
                    }
                default:
                    switch (platform)
                    {
                        case "Android":
                            return AndroidSolid;
                        default:
                            return iOSSolid;
                    }
            }
        }
    }
}
