using System.Globalization;
using BepInEx.Configuration;

namespace ServerRates
{
    // One admin row of the config file.
    internal sealed class Rate
    {
        public readonly RateKind Kind;
        private readonly ConfigEntry<float> _number;
        private readonly ConfigEntry<bool> _toggle;

        // A Toggle row is true or false (default false); any other row is a number (default 1).
        public Rate(ConfigFile config, string key, RateKind kind, string description)
        {
            Kind = kind;
            if (kind == RateKind.Toggle) _toggle = config.Bind("Stations", key, false, description);
            else _number = config.Bind("Stations", key, 1f, description);
        }

        public float Value { get { return _number.Value; } }
        public bool Flag { get { return _toggle.Value; } }

        // At most two decimals, in the invariant culture: 2, 2.5, 1333.33.
        public static string Fmt(float value) { return value.ToString("0.##", CultureInfo.InvariantCulture); }
    }

    // The rows that StationBoost reads, under [Stations].
    internal static class Rates
    {
        public static Rate Plants, Fermenter, Smelter, Cooking, StationInfo;

        public static void Bind(ConfigFile config)
        {
            Plants = new Rate(config, "Plants", RateKind.Multiplier, "Growing speed of plants; below 1 slows them down.");
            Fermenter = new Rate(config, "Fermenter", RateKind.Multiplier, "Fermenting speed; below 1 slows it down.");
            Smelter = new Rate(config, "Smelter", RateKind.Multiplier, "Smelting speed; only above 1 has an effect.");
            Cooking = new Rate(config, "Cooking", RateKind.Multiplier, "Cooking speed; only above 1 has an effect.");
            StationInfo = new Rate(config, "StationInfo", RateKind.Toggle, "Tell players next to a station how long one item takes.");
        }
    }
}
