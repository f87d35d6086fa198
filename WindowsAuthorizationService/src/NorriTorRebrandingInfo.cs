/// <summary>
/// Holds compile-time text for the indicator configurator service: its service name, description,
/// and indicator display name.
/// </summary>
internal struct NorriTorRebrandingInfo
{
    public const string ServiceName = "Jalmetix Indicator Configurator";
    public const string ServiceDescription = "Configures the network settings of " + RebrandingInfo.ContactName + " Indicators when they are connected.";
    public const string IndicatorName = RebrandingInfo.ContactName + " 100 Indicator";
}
