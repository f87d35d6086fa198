/// <summary>
/// These const values are copied into each assembly that uses them, so changing one means
/// rebuilding those assemblies.
/// </summary>
internal struct RebrandingInfo
{
    public const string Company = "Jalmetix AB";
    public const string Copyright = "Copyright ©Jalmetix AB 2019";
    public const string ProductShortName = "DorriNo";
    public const string ProductName = "Jalmetix DorriNo Pharma";
    public const string AssemblyName = ProductShortName;
    public const string IndicatorProductName = "Indicator 100";
    public const string ThreatSpectShortName = "ThreatSpect";
    public const string ContactName = "Jalmetix";
    public const string ContactUrl = "http://www.jalmetix.example/contact/";
    /// <summary>
    /// Uses InternalName even though it is declared below, giving "dorrino.local".
    /// </summary>
    public const string DatabaseName = InternalName + ".local";
    public const string InternalName = "dorrino";
}
