internal struct RebrandingInfo
{
    public const string Company = "Jalmetix AB";
    public const string Copyright = "Copyright ©" + Company + " " + VersionInfo.Year;

    public const string ProductShortName = "DorriNo";
    public const string ProductName = "Jalmetix " + ProductShortName + " Pharma";

    public const string AssemblyName = ProductShortName;

    public const string IndicatorProductName = "Indicator 100";
    public const string ThreatSpectShortName = "ThreatSpect";

    public const string ContactName = "Jalmetix";
    public const string ContactUrl = "http://www.vendor.example/contact/";

    public const string DatabaseName = "dorrino.local";

    public const string InternalName = "dorrino";
}

/// <summary>
/// Branding strings for the configurator service; none of them are built from RebrandingInfo.
/// </summary>
internal struct NorriTorRebrandingInfo
{
    public const string ServiceName = "Jalmetix Indicator Configurator";
    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";

    public const string IndicatorName = "Jalmetix 100 Indicator";
}
