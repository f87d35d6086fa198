/// <summary>
/// General product rebranding information.
/// </summary>
internal struct RebrandingInfo
{
    #region Company

    /// <summary>
    /// These are const values, which the compiler copies into every assembly that uses them, so a
    /// change takes effect only after those assemblies are rebuilt.
    /// </summary>
    public const string Company = "Jalmetix AB";
    public const string Copyright = "Copyright ©Jalmetix AB 2019";

    #endregion

    #region Product

    public const string ProductShortName = "DorriNo";
    /// <summary>
    /// AdminPassword's registry key repeats the company and product text as its own literal instead
    /// of using these constants, so changing them here does not move that key.
    /// </summary>
    public const string ProductName = "Jalmetix DorriNo Pharma";

    #endregion
    #region AssemblyName
    public const string AssemblyName = "DorriNo";
    #endregion
    #region IndicatorProductName
    public const string IndicatorProductName = "Indicator 100";
    #endregion
    #region ThreatSpectShortName
    public const string ThreatSpectShortName = "ThreatSpect";
    #endregion
    #region ContactName
    public const string ContactName = "Jalmetix";
    #endregion
    #region ContactUrl
    public const string ContactUrl = "http://www.company.example/contact/";
    #endregion
    #region DatabaseName
    public const string DatabaseName = "dorrino.local";
    #endregion
    #region InternalName
    public const string InternalName = "dorrino";
    #endregion

}

/// <summary>
/// Common rebranding information for the Jalmetix Indicator Configurator.
/// </summary>
internal struct NorriTorRebrandingInfo
{
    #region ServiceName
    /// <summary>
    /// Like the other members of this struct, a compile-time string with no logic attached.
    /// </summary>
    public const string ServiceName = "Jalmetix Indicator Configurator";
    #endregion
    #region ServiceDescription
    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";
    #endregion
    #region IndicatorName
    public const string IndicatorName = "Jalmetix 100 Indicator";
    #endregion
}
