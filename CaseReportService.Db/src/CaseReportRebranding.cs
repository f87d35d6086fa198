/// <summary>
/// Groups branding strings as compile-time constants, so they can be used in attributes. Several
/// are built from others, such as the product name from the short name and the assembly name from
/// the short name, so changing one part changes every value derived from it.
/// </summary>
internal struct RebrandingInfo
{
    public const string Company = "Jalmetix AB";
    public const string Copyright = "Copyright ©Jalmetix AB " + VersionInfo.Year;

    public const string ProductShortName = "DorriNo";
    public const string ProductName = "Jalmetix " + ProductShortName + " Pharma";

    public const string AssemblyName = ProductShortName; // No spaces so binaries will not have spaces

    public const string IndicatorProductName = "Indicator 100";
    public const string ThreatSpectShortName = "ThreatSpect";

    public const string ContactName = "Jalmetix";
    public const string ContactUrl = "http://www.jalmetix.example/contact/";

    public const string DatabaseName = "dorrino.local";

    public const string InternalName = "dorrino";
}

/// <summary>
/// Separate constants that name and describe the indicator configurator service and the device it
/// sets up.
/// </summary>
internal struct NorriTorRebrandingInfo
{
    public const string ServiceName = "Jalmetix Indicator Configurator";
    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";
    public const string IndicatorName = "Jalmetix 100 Indicator";
}
