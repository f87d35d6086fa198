/// <summary>
/// Rebranding information for the Jalmetix Indicator Configurator service.
/// </summary>
internal struct NorriTorRebrandingInfo
{
    /// <summary>
    /// These consts are inlined at compile time; rebuild consumers after editing.
    /// </summary>
    public const string ServiceName = "Jalmetix Indicator Configurator";
    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";
    public const string IndicatorName = "Jalmetix 100 Indicator";
}
