/// <summary>
/// Constants are substituted at compile time, so edits take effect only after rebuilding.
/// </summary>
internal struct NorriTorRebrandingInfo // ensure internal not public to avoid external library using these raw constants too
{
    public const string ServiceName            = "NorviVia Configurator";
    public const string ServiceDescription     = "Configures the network settings of Jalmetix Indicators when they are connected.";
    public const string IndicatorName          = "Jalmetix 100 Indicator";
}
