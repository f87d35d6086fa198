// ReSharper disable once CheckNamespace
// ReSharper disable InconsistentNaming

internal struct RebrandingInfo
{
    /// <summary>
    /// These are const fields, so each value is copied into every assembly that uses it; changing
    /// one needs those assemblies rebuilt too.
    /// </summary>
    public const string Company = "Jalmetix AB";
    public const string Copyright = "Copyright ©Jalmetix AB 2019";

    /// <summary>
    /// AssemblyName holds this same text, but the two are separate constants and must be changed
    /// independently.
    /// </summary>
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
