/*
 * Builds, on first access, a cached list of countries with ISO code, calling code, name and flag
 * image. It reads an embedded JSON resource and keeps only entries whose two-letter code appears
 * in a built-in table of calling-code and ISO-code pairs. The same table supplies the calling code
 * when a JSON entry has none. Results live in a static list shared by all callers, and each read
 * of Codes returns a read-only view over it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using System.IO;
using System.Reflection;

namespace LorneTix.Passenger.Services
{
    [Preserve(AllMembers = true)]
    public static class CountryPhoneCodes
    {
        /// <summary>
        /// Filled by the Codes getter; an empty list is the only signal that loading has not yet
        /// succeeded.
        /// </summary>
        static readonly List<Info> _codes = new List<Info>();

        public static ReadOnlyCollection<Info> Codes
        {
            get
            {
                // Loading runs only while the list is empty. If it throws before adding anything,
                // the next read tries again; if it throws part-way, the entries added so far
                // remain and loading is not retried.
                if (_codes.Count == 0)
                {
                    try
                    {
                        // Flat table of alternating entries, each a calling code followed by the
                        // ISO code it belongs to, so an ISO code at index i has its calling code
                        // at i - 1. Shared codes repeat, e.g. "44" precedes each of GB, GG, IM and
                        // JE.
                        var partsArray = new List<string>(new[]{ "1", "US", "1", "AG", "1", "AI", "1", "AS", "1", "BB", "1", "BM", "1", "BS", "1", "CA", "1", "DM", "1", "DO", "1",
                                                                "GD", "1", "GU", "1", "JM", "1", "KN", "1", "KY", "1", "LC", "1", "MP", "1", "MS", "1", "PR", "1",
                                                                "SX", "1", "TC", "1", "TT", "1", "VC", "1", "VG", "1", "VI", "7", "RU", "7", "KZ", "20", "EG", "27",
                                                                "ZA", "30", "GR", "31", "NL", "32", "BE", "33", "FR", "34", "ES", "36", "HU", "39", "IT", "40", "RO",
                                                                "41", "CH", "43", "AT", "44", "GB", "44", "GG", "44", "IM", "44", "JE", "45", "DK", "46", "SE", "47",
                                                                "NO", "47", "SJ", "48", "PL", "49", "DE", "51", "PE", "52", "MX", "53", "CU", "54", "AR", "55", "BR",
                                                                "56", "CL", "57", "CO", "58", "VE", "60", "MY", "61", "AU", "61", "CC", "61", "CX", "62", "ID", "63",
                                                                "PH", "64", "NZ", "65", "SG", "66", "TH", "81", "JP", "82", "KR", "84", "VN", "86", "CN", "90", "TR",
                                                                "91", "IN", "92", "PK", "93", "AF", "94", "LK", "95", "MM", "98", "IR", "211", "SS", "212", "MA", "212",
                                                                "EH", "213", "DZ", "216", "TN", "218", "LY", "220", "GM", "221", "SN", "222", "MR", "223", "ML", "224",
                                                                "GN", "225", "CI", "226", "BF", "227", "NE", "228", "TG", "229", "BJ", "230", "MU", "231", "LR", "232",
                                                                "SL", "233", "GH", "234", "NG", "235", "TD", "236", "CF", "237", "CM", "238", "CV", "239", "ST", "240", 
                                                                "GQ", "241", "GA", "242", "CG", "243", "CD", "244", "AO", "245", "GW", "246", "IO", "247", "AC", "248", 
                                                                "SC", "249", "SD", "250", "RW", "251", "ET", "252", "SO", "253", "DJ", "254", "KE", "255", "TZ", "256", 
                                                                "UG", "257", "BI", "258", "MZ", "260", "ZM", "261", "MG", "262", "RE", "262", "YT", "263", "ZW", "264", 
                                                                "NA", "265", "MW", "266", "LS", "267", "BW", "268", "SZ", "269", "KM", "290", "SH", "291", "ER", "297", "AW", "298", "FO", 
                                                                "299", "GL", "350", "GI", "351", "PT", "352", "LU", "353", "IE", "354", "IS", "355", "AL", "356", "MT", "357", 
                                                                "CY", "358", "FI", "358", "AX", "359", "BG", "370", "LT", "371", "LV", "372", "EE", "373", "MD", "374", 
                                                                "AM", "375", "BY", "376", "AD", "377", "MC", "378", "SM", "379", "VA", "380", "UA", "381", "RS", "382", 
                                                                "ME", "385", "HR", "386", "SI", "387", "BA", "389", "MK", "420", "CZ", "421", "SK", "423", "LI", "500", 
                                                                "FK", "501", "BZ", "502", "GT", "503", "SV", "504", "HN", "505", "NI", "506", "CR", "507", "PA", "508", 
                                                                "PM", "509", "HT", "590", "GP", "590", "BL", "590", "MF", "591", "BO", "592", "GY", "593", "EC", "594", 
                                                                "GF", "595", "PY", "596", "MQ", "597", "SR", "598", "UY", "599", "CW", "599", "BQ", "670", "TL", "672", 
                                                                "NF", "673", "BN", "674", "NR", "675", "PG", "676", "TO", "677", "SB", "678", "VU", "679", "FJ", "680", 
                                                                "PW", "681", "WF", "682", "CK", "683", "NU", "685", "WS", "686", "KI", "687", "NC", "688", "TV", "689", 
                                                                "PF", "690", "TK", "691", "FM", "692", "MH", "800", "001", "808", "001", "850", "KP", "852", "HK", "853", 
                                                                "MO", "855", "KH", "856", "LA", "870", "001", "878", "001", "880", "BD", "881", "001", "882", "001", "883", 
                                                                "001", "886", "TW", "888", "001", "960", "MV", "961", "LB", "962", "JO", "963", "SY", "964", "IQ", "965",
                                                                "KW", "966", "SA", "967", "YE", "968", "OM", "970", "PS", "971", "AE", "972", "IL", "973", "BH", "974",
                                                                "QA", "975", "BT", "976", "MN", "977", "NP", "979", "001", "992", "TJ", "993", "TM", "994", "AZ", "995", "GE",
                                                                "996", "KG", "998", "UZ"});

                        // Both the JSON resource and the flag images are loaded from the assembly
                        // that holds Info.
                        var assembly = typeof(Info).GetTypeInfo().Assembly;

                        List<CallingCode> deserializedCodes;
                        // The name must match the embedded file's full resource name; if no such
                        // resource exists the stream is null, StreamReader throws, and the catch
                        // below leaves the list empty.
                        using (var reader = new StreamReader(assembly.GetManifestResourceStream("LorneTix.Passenger.Resources.countries.json")))
                        {
                            using (JsonReader jsonReader = new JsonTextReader(reader))
                            {
                                // Newtonsoft maps each JSON object's keys onto CallingCode
                                // properties by name.
                                deserializedCodes = new JsonSerializer().Deserialize<List<CallingCode>>(jsonReader);
                            }
                        }

                        foreach (var callingCode in deserializedCodes)
                        {
                            // IndexOf returns the first match, which for an ISO code is its own
                            // slot just after its calling code. JSON countries missing from the
                            // table give -1 and are skipped, so the table acts as a filter.
                            var i = partsArray.IndexOf(callingCode.alpha2Code);
                            if (i >= 0)
                            {
                                var info = new Info()
                                {
                                    IsoCode = callingCode.alpha2Code,
                                    PhoneCode = callingCode.callingCodes.Count > 0 ? callingCode.callingCodes[0] : partsArray[i - 1],
                                    CountryName = callingCode.name,
                                    Bitmap = new EmbeddedResourceImageSource($"LorneTix.Passenger.Resources.CountryImages.{callingCode.alpha2Code.ToLower()}@2x.png", assembly)
                                };
                                // Entries are added in the JSON file's order, not the table's.
                                _codes.Add(info);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // ReadOnlyCollection wraps the shared list rather than copying it, so callers see
                // the loaded entries but cannot add or remove any through it.
                return new ReadOnlyCollection<Info>(_codes);
            }
        }

        /// <summary>
        /// Country entry handed to callers; the setters are internal, so only this assembly can
        /// fill them in.
        /// </summary>
        [Preserve(AllMembers = true)]
        public class Info
        {
            public string IsoCode { get; internal set; }
            public string CountryName { get; internal set; }
            public string PhoneCode { get; internal set; }
            public ImageSource Bitmap { get; internal set; }
        }

        [Preserve(AllMembers = true)]
        public class CallingCode
        {
            public string name { get; set; }
            public string alpha3Code { get; set; }
            public string alpha2Code { get; set; }
            /// <summary>
            /// An empty list makes the loader take the code from the built-in table instead.
            /// </summary>
            public List<string> callingCodes { get; set; }
        }
    }
}
