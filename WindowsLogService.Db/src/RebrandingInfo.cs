/// <summary>
/// Compile-time branding strings, grouped in two structs: one for product, company, contact and
/// database names, one for service text. Both are read through their constants only.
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
    public const string ContactUrl = @"http://www.jalmetix.example/contact/";
    /// <summary>
    /// A const is copied into each assembly that reads it when that assembly is compiled, so
    /// changing this value means rebuilding those assemblies too.
    /// </summary>
    public const string DatabaseName = "dorrino.local";
    public const string InternalName = "dorrino";
}

internal struct NorriTorRebrandingInfo
{
    public const string ServiceName = "Jalmetix Indicator Configurator";
    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";
    public const string IndicatorName = "Jalmetix 100 Indicator";
}
