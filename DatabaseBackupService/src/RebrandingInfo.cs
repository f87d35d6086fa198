internal struct RebrandingInfo
{
    #region General Information
    public const string Company = "Jalmetix AB";

    public const string ProductShortName = "DorriNo";

    public const string ProductName = "Jalmetix DorriNo Pharma";

    public const string AssemblyName = "DorriNo";

    /// <summary>
    /// ScheduledTaskConstants descriptions repeat this name as a literal, so renaming here leaves
    /// them unchanged.
    /// </summary>
    public const string DatabaseName = "dorrino.local";

    public const string IndicatorProductName = "Indicator 100";

    public const string ThreatSpectShortName = "ThreatSpect";

    public const string ContactName = "Jalmetix";
    public const string ContactUrl = "http://www.jalmetix.example/contact/";

    public const string Copyright = "Copyright ©Jalmetix AB 2019";
    #endregion

    #region Additional Naming
    public const string InternalName = "dorrino";
    #endregion
}
