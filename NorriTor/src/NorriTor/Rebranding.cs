/*
 * Holds the service name, its description, and the connection name NetworkConfigurator assigns to
 * matching adapters.
 */
namespace NorriTor
{
    internal static class Rebranding
    {
        internal const string ServiceName = "NorriTor";
        internal const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";
        internal const string IndicatorName = "Jalmetix 100 Indicator";
    }
}
