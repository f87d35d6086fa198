internal struct RebrandingInfo
{
    public const string Company = "Jalmetix AB";
    public const string Copyright = "Copyright ©" + Company + " 2019";
    public const string ProductShortName = "DorriNo";
    public const string ProductName = "Jalmetix "+ProductShortName+" Pharma";
    public const string AssemblyName = ProductShortName;
    public const string IndicatorProductName = "Indicator 100";
    public const string ThreatSpectShortName = "ThreatSpect";
    public const string ContactName = "Jalmetix";
    public const string ContactUrl = @"http://www.jalmetix.example/contact/";

    /// <summary>
    /// DatabaseName can use InternalName even though InternalName is declared below it, because C#
    /// resolves const values regardless of their order in the file.
    /// </summary>
    public const string DatabaseName = InternalName + @".local";
    public const string InternalName = "dorrino";
}
