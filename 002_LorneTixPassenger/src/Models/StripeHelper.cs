/*
 * Classifies and validates card details typed by the user. GetCardType maps a number to a card
 * network by its leading digits, and that type then sets the expected number length in
 * GetMaxLength and IsNumberValid and the CVC length in IsValidCvc. IsCardValid combines the number
 * check, the expiry check and, when a CVC is given, the CVC check. Only the expiry checks depend
 * on outside state, as they compare against the current UTC date.
 */
using System;
using System.Text.RegularExpressions;

namespace LorneTix.Passenger.Models
{
    public static class StripeHelper
    {
        static readonly string[] PREFIXES_AMEX = { "34", "37" };
        static readonly string[] PREFIXES_DISCOVER = { "60", "62", "64", "65" };
        static readonly string[] PREFIXES_JCB = { "35" };
        /// <summary>
        /// 37 is also in PREFIXES_AMEX; because GetCardType tests Amex first, a number starting
        /// with 37 is classed as American Express.
        /// </summary>
        static readonly string[] PREFIXES_DINERS_CLUB = { "300", "301", "302", "303", "304", "305", "309", "36", "38", "37", "39" };
        static readonly string[] PREFIXES_VISA = { "4" };
        static readonly string[] PREFIXES_MASTERCARD = { "50", "51", "52", "53", "54", "55" };

        /// <summary>
        /// Full digit counts that IsNumberValid demands; GetMaxLength returns the same values.
        /// </summary>
        private const int MAX_LEN_STANDARD = 16;
        private const int MAX_LEN_AMEX = 15;
        private const int MAX_LEN_DINERS = 14;

        /// <summary>
        /// Tests the prefix lists in a fixed order and returns the first match, so the order
        /// settles overlaps; a number with none of the listed prefixes is Unknown. A null number
        /// throws, because HasAnyPrefix calls StartsWith on it.
        /// </summary>
        public static StripeCardType GetCardType(string number)
        {
            if (HasAnyPrefix(number, PREFIXES_AMEX))
            {
                return StripeCardType.AmericanExpress;
            }

            if (HasAnyPrefix(number, PREFIXES_DINERS_CLUB))
            {
                return StripeCardType.DinersClub;
            }

            if (HasAnyPrefix(number, PREFIXES_DISCOVER))
            {
                return StripeCardType.Discover;
            }

            if (HasAnyPrefix(number, PREFIXES_JCB))
            {
                return StripeCardType.JCB;
            }

            if (HasAnyPrefix(number, PREFIXES_MASTERCARD))
            {
                return StripeCardType.MasterCard;
            }

            if (HasAnyPrefix(number, PREFIXES_VISA))
            {
                return StripeCardType.Visa;
            }

            return StripeCardType.Unknown;
        }

        /// <summary>
        /// Removes all except digits (0-9).
        /// </summary>
        public static string StripAllButDigits(string input)
        {
            // Concatenates every run of digits, so "4242 4242-42" becomes "4242424242".
            var output = string.Empty;

            var matcher = new Regex(@"\d+");

            foreach (Match match in matcher.Matches(input))
            {
                output = output + match.Value;
            }

            return output;
        }

        /// <summary>
        /// Unknown and every type other than Amex and Diners Club get 16.
        /// </summary>
        public static int GetMaxLength(StripeCardType cardType)
        {
            if (cardType == StripeCardType.AmericanExpress)
            {
                return MAX_LEN_AMEX;
            }
            else if (cardType == StripeCardType.DinersClub)
            {
                return MAX_LEN_DINERS;
            }
            else
            {
                return MAX_LEN_STANDARD;
            }
        }
       
        /// <summary>
        /// A null or empty CVC skips the CVC check. Since &amp;&amp; short-circuits, IsNumberValid
        /// rejects a null number before IsValidCvc could pass it to GetCardType.
        /// </summary>
        public static bool IsCardValid(string number, string cvc, int expiryYear, int expiryMonth)
        {
            if (string.IsNullOrEmpty(cvc))
            {
                return IsNumberValid(number) && IsValidExpiryDate(expiryYear, expiryMonth);
            }

            return IsNumberValid(number) && IsValidExpiryDate(expiryYear, expiryMonth) && IsValidCvc(number, cvc);
        }
        
        public static bool IsNumberValid(string number)
        {
            if (string.IsNullOrEmpty(number))
            {
                return false;
            }

            var asNumber = -1L;

            // long.TryParse also accepts surrounding whitespace and a leading sign. The Luhn check
            // below rejects those characters, so only all-digit strings get through.
            if (!long.TryParse(number, out asNumber) || asNumber < 0)
            {
                return false;
            }

            if (!IsValidLuhnNumber(number))
            {
                return false;
            }

            var cardType = GetCardType(number);

            // The length must equal the type's full length. For example, "4242424242424242" is
            // Visa, passes Luhn and has 16 digits, so it is valid.
            switch (cardType)
            {
                case StripeCardType.AmericanExpress:
                    return number.Length == MAX_LEN_AMEX;
                case StripeCardType.DinersClub:
                    return number.Length == MAX_LEN_DINERS;
                default:
                    return number.Length == MAX_LEN_STANDARD;
            }
        }
        
        public static bool IsValidExpiryYear(int expiryYear)
        {
            // Compares against the four-digit UTC year, so a two-digit year such as 30 is
            // rejected.
            return expiryYear >= DateTime.UtcNow.Year;
        }
        
        public static bool IsValidExpiryMonth(int expiryMonth)
        {
            return expiryMonth >= 1 && expiryMonth <= 12;
        }
     
        public static bool IsValidExpiryDate(int expiryYear, int expiryMonth)
        {
            // Month and year are checked first, which also keeps the DateTime constructor from
            // receiving a month outside 1 to 12.
            if (!IsValidExpiryMonth(expiryMonth) || !IsValidExpiryYear(expiryYear))
            {
                return false;
            }

            var date = new DateTime(expiryYear, expiryMonth, 1);

            if (date.Year < DateTime.UtcNow.Year)
            {
                return false;
            }

            if (date.Year > DateTime.UtcNow.Year)
            {
                return true;
            }

            // In the current year a card stays valid through its expiry month: when the current
            // month is 6, month 6 passes and month 5 fails.
            if (date.Year == DateTime.UtcNow.Year)
            {
                return date.Month >= DateTime.UtcNow.Month;
            }

            return false;
        }
           
        public static bool IsValidCvc(string number, string cvc)
        {
            // Trimming lets " 123 " count as three digits. A null cvc throws here, which
            // IsCardValid avoids by routing null or empty CVCs away first.
            var sanatizedCvc = cvc.Trim();

            if (string.IsNullOrEmpty(sanatizedCvc))
            {
                return false;
            }

            var asNumber = -1;

            if (!int.TryParse(sanatizedCvc, out asNumber) || asNumber < 0)
            {
                return false;
            }

            var cardType = GetCardType(number);

            // A number of unknown type allows 3 or 4 digits, Amex needs exactly 4, and every other
            // type exactly 3.
            switch (cardType)
            {
                case StripeCardType.Unknown:
                    return sanatizedCvc.Length >= 3 && sanatizedCvc.Length <= 4;
                case StripeCardType.AmericanExpress:
                    return sanatizedCvc.Length == 4;
                default:
                    return sanatizedCvc.Length == 3;
            }
        }

        /// <summary>
        /// Walks from right to left, and odd is flipped before use, so the rightmost digit is kept
        /// and every second digit after it is doubled, with 9 subtracted from any result above 9.
        /// For "4242424242424242" each 2 stays 2 and each 4 becomes 8, giving eight pairs of 10 and
        /// a sum of 80, which is divisible by 10.
        /// </summary>
        private static bool IsValidLuhnNumber(string number)
        {
            bool odd = true;
            int sum = 0;

            for (int index = number.Length - 1; index >= 0; index--)
            {
                char digit = number[index];
                if (!char.IsDigit(digit))
                {
                    return false;
                }

                int digitInt = int.Parse(string.Empty + digit);
                odd = !odd;

                if (odd)
                {
                    digitInt *= 2;
                }

                if (digitInt > 9)
                {
                    digitInt -= 9;
                }

                sum += digitInt;
            }

            return sum % 10 == 0;
        }

        /// <summary>
        /// Returns true at the first prefix that matches and false when none does.
        /// </summary>
        private static bool HasAnyPrefix(string number, string[] prefixes)
        {
            foreach (var prefix in prefixes)
            {
                if (number.StartsWith(prefix, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
