/*
 * Formats decimal prices as text using a culture's currency symbol and placement rule, while the
 * amount itself is written in invariant form.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace LorneTix.Passenger.Services
{
    public static class CurrencyHelper
    {
        /// <summary>
        /// Indexed by CurrencyPositivePattern (0 to 3), where n marks the amount, e.g. pattern 3
        /// with symbol € gives "n €".
        /// </summary>
        static readonly string[] PatternSigns = {"{0}n", "n{0}", "{0} n", "n {0}" };

        public static string GetCurrencySymbol(string culture = "el-GR")
        {
            var cultureInfo = CultureInfo.GetCultureInfo(culture);
            return cultureInfo.NumberFormat.CurrencySymbol;
        }

        public static string GetCurrencyFormat(string culture = "el-GR")
        {
            var cultureInfo = CultureInfo.GetCultureInfo(culture);
            return string.Format(PatternSigns[cultureInfo.NumberFormat.CurrencyPositivePattern], cultureInfo.NumberFormat.CurrencySymbol);
        }

        public static string FormatCurrency(decimal price, string culture = "el-GR")
        {
            // Rounds to two places using banker's rounding (12.345 becomes 12.34), then writes the
            // amount with a dot separator in place of n.
            return GetCurrencyFormat(culture).Replace("n", Math.Round(price, 2).ToString(CultureInfo.InvariantCulture));
        }
    }
}
