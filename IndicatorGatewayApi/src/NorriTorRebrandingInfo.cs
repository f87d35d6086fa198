// ReSharper disable once CheckNamespace
internal static class NorriTorRebrandingInfo
{
    /// <summary>
    /// Display strings for the configurator service: its name and description, followed by the
    /// indicator's product name.
    /// </summary>
    public const string ServiceName = "Jalmetix Indicator Configurator";
    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";
    public const string IndicatorName = "Jalmetix 100 Indicator";
}
