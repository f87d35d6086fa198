/// Define the strings related to the rebranding i.e. product and company names.
/// It is warmly recommended to use those strings when referring to name of the product or companies etc...
internal struct RebrandingInfo
{
    /// <summary>
    /// These names are consts, so the compiler copies them into referencing code. Changing one
    /// requires rebuilding every assembly that uses it.
    /// </summary>
    public const string Company = "Jalmetix AB";

    public const string Copyright = "Copyright ©Jalmetix AB 2019";

    public const string ProductShortName = "DorriNo";

    public const string ProductName = "Jalmetix DorriNo Pharma";

    public const string AssemblyName = "DorriNo";
    
    // Indicator related
    public const string IndicatorProductName = "Indicator 100";

    public const string ThreatSpectShortName = "ThreatSpect";

    public const string ContactName = "Jalmetix";

    public const string ContactUrl = "http://www.jalmetix.example/contact/";
    
    public const string DatabaseName= "dorrino.local";

    public const string InternalName = "dorrino";
}

/// <summary>
/// These are also consts, so the same rebuild rule applies.
/// </summary>
internal struct NorriTorRebrandingInfo
{
    public const string ServiceName = "Jalmetix Indicator Configurator";

    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";

    public const string IndicatorName = "Jalmetix 100 Indicator";
}
