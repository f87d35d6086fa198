/*
 * Holds compile-time name and description strings for the indicator configuration service and the
 * indicator device it handles.
 */
using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
internal struct NorriTorRebrandingInfo
{
    public const string ServiceName = "Jalmetix Indicator Configurator";
    public const string ServiceDescription =
        "Configures the network settings of Jalmetix Indicators when they are connected.";

    public const string IndicatorName = "Jalmetix 100 Indicator";
}
