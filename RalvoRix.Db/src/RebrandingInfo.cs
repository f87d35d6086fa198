/// <summary>
/// These are const, so their values are compiled into every assembly that uses them. Changing one
/// means rebuilding those assemblies.
/// </summary>
internal struct RebrandingInfo
{
    public const string Company = "Jalmetix AB";
    public const string Copyright = "Copyright ©Jalmetix AB 2019";
    public const string ProductShortName = "DorriNo";
    public const string ProductName = "Jalmetix DorriNo Pharma";
    public const string AssemblyName = "DorriNo";
    public const string IndicatorProductName = "Indicator 100";
    public const string ThreatSpectShortName = "ThreatSpect";
    public const string ContactName = "Jalmetix";
    public const string ContactUrl = "http://www.jalmetix.example/contact/";
    public const string DatabaseName = "dorrino.local";
    public const string InternalName = "dorrino";
}

/// <summary>
/// Same const rule as above for the configurator service strings.
/// </summary>
internal struct NorriTorRebrandingInfo
{
    public const string ServiceName = "Jalmetix Indicator Configurator";
    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";
    public const string IndicatorName = "Jalmetix 100 Indicator";
}
