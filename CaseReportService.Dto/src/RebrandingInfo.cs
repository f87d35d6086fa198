// ReSharper disable once InconsistentNaming
internal struct RebrandingInfo
{
    public const string Company = "Jalmetix AB";
    public const string Copyright = "Copyright ©Jalmetix AB 2019";
    public const string ProductShortName = "DorriNo";
    /// <summary>
    /// Built at compile time from ProductShortName, so changing the short name also changes this
    /// value.
    /// </summary>
    public const string ProductName = "Jalmetix " + ProductShortName + " Pharma";
    /// <summary>
    /// Holds the same text as ProductShortName but is declared on its own, so the two must be
    /// edited together to stay equal.
    /// </summary>
    public const string AssemblyName = "DorriNo";
    public const string IndicatorProductName = "Indicator 100";
    public const string ThreatSpectShortName = "ThreatSpect";
    public const string ContactName = "Jalmetix";
    public const string ContactUrl = "http://www.jalmetix.com/contact/";
    public const string DatabaseName = "dorrino.local";
    public const string InternalName = "dorrino";
}

// ReSharper disable once InconsistentNaming
internal struct NorriTorRebrandingInfo
{
    /// <summary>
    /// All three names are built from RebrandingInfo.ContactName, so changing that constant changes
    /// each service and indicator name.
    /// </summary>
    public const string ServiceName = RebrandingInfo.ContactName + " Indicator Configurator";
    public const string ServiceDescription = "Configures the network settings of " + RebrandingInfo.ContactName + " Indicators when they are connected.";
    public const string IndicatorName = RebrandingInfo.ContactName + " 100 Indicator";
}
