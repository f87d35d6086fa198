/*
 * Holds fixed product and contact naming strings as static constants; as consts, their values are
 * compiled into every place that reads them.
 */
namespace DorriNoInstaller
{
    public static class Rebranding
    {
        public const string ProductShortName = "DorriNo";

        public const string ProductName = "Jalmetix DorriNo Pharma";

        public const string AssemblyName = "DorriNo";

        public const string IndicatorProductName = "Indicator 100";

        public const string ThreatSpectShortName = "ThreatSpect";

        public const string ContactName = "Jalmetix";

        public const string ContactUrl = "http://www.jalmetix.example/contact/";
    }
}
