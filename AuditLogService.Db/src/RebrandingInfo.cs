/// <summary>
/// Constants are inlined where used, so a change takes effect only after the code that reads them
/// is recompiled.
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
