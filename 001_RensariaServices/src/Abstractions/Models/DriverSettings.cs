/*
 * Groups driver settings, each held as a Key, Value and UpdateFromUI triple, alongside a plain
 * flag for ride cost calculation. Collectpassports, Maximumextrafees and Maximumcost repeat the
 * shape of the generic Setting<T>, each with a fixed Value type of string, int and int. The two
 * cancelation periods use Setting<string> directly.
 */
namespace Rensaria.Services.Abstractions.Models
{
    public class DriverSettings
    {
        public bool EnableRideCostCalculation { get; set; }
        public Collectpassports CollectPassports { get; set; }
        public Maximumextrafees MaximumExtraFees { get; set; }
        public Maximumcost MaximumCost { get; set; }
        public Setting<string> CancelationPeriodLater { get; set; }
        public Setting<string> CancelationPeriodNow { get; set; }
    }

    public class Collectpassports
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public bool UpdateFromUI { get; set; }
    }

    public class Maximumextrafees
    {
        public string Key { get; set; }
        public int Value { get; set; }
        public bool UpdateFromUI { get; set; }
    }

    public class Maximumcost
    {
        public string Key { get; set; }
        public int Value { get; set; }
        public bool UpdateFromUI { get; set; }
    }

    public class Setting<T>
    {
        public string Key { get; set; }
        public T Value { get; set; }
        public bool UpdateFromUI { get; set; }
    }
}
