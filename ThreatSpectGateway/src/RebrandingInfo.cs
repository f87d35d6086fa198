/// <summary>
/// Compile-time string constants for product, company, contact and naming values, so branding text
/// can be changed in one place. The second struct below holds the same kind of values for a
/// network-configuration service.
/// </summary>
internal struct RebrandingInfo
{
    public const string Company = "Jalmetix AB";
    public const string Copyright = "Copyright ©Jalmetix AB 2019";

    public const string ProductShortName = "DorriNo";
    public const string ProductName = "Jalmetix DorriNo Pharma";

    /// <summary>
    /// Defined from ProductShortName, so changing that constant also changes the assembly name.
    /// </summary>
    public const string AssemblyName = ProductShortName;
    public const string IndicatorProductName = "Indicator 100";

    public const string ThreatSpectShortName = "ThreatSpect";

    public const string ContactName = "Jalmetix";
    public const string ContactUrl = "http://www.jalmetix.com/contact/";

    public const string DatabaseName = "dorrino.local";
    public const string InternalName = "dorrino";
}

internal struct NorriTorRebrandingInfo
{
    public const string ServiceName = "Jalmetix Indicator Configurator";
    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";
    public const string IndicatorName = "Jalmetix 100 Indicator";
}
