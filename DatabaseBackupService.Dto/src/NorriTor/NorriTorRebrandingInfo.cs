/*
 * Groups naming constants for a network-configuring service and the indicator model it handles.
 * Const values are compiled into each use.
 */
namespace NorriTor
{
  internal struct NorriTorRebrandingInfo
  {
    // Name
    public const string ServiceName = "Jalmetix Indicator Configurator";
    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";

    // Indicator type
    public const string IndicatorName = "Jalmetix 100 Indicator";
  }
}
