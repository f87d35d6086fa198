using TenantService.Dto;

/// <summary>
/// Brand constants
/// </summary>
internal struct RebrandingInfo {
    public const string Company = "Jalmetix AB";
    /// <summary>
    /// The year here is literal and does not follow VersionInfo.Year, so update both together.
    /// </summary>
    public const string Copyright = "Copyright ©Jalmetix AB 2019";
    public const string ProductShortName = "DorriNo";
    /// <summary>
    /// ProductName repeats the Company text and needs editing with it.
    /// </summary>
    public const string ProductName = "Jalmetix DorriNo Pharma";
    public const string AssemblyName = "DorriNo";
    public const string IndicatorProductName = "Indicator 100";
    public const string ThreatSpectShortName = "ThreatSpect";
    
    public const string ContactName = "Jalmetix";
    public const string ContactUrl = "http://www.jalmetix.example/contact/";
    public const string DatabaseName = "dorrino.local";
    public const string InternalName = "dorrino";
}

/// <summary>
/// These strings are separate from RebrandingInfo; IndicatorName is not derived from
/// IndicatorProductName, so renaming one leaves the other unchanged.
/// </summary>
internal struct NorriTorRebrandingInfo {
    public const string ServiceName = "Jalmetix Indicator Configurator";
    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";
    public const string IndicatorName = "Jalmetix 100 Indicator";
}

/// <summary>
/// Values should be updated when a new version of the system is released
/// </summary>
internal struct VersionInfo {
    /// <summary>
    /// The current year
    /// </summary>
    public const string Year = "2019";

    /// <summary>
    /// Assembly version
    /// </summary>
    public const string AssemblyVersion = "1.0";
    
    /// <summary>
    /// Assembly file version
    /// </summary>
    public const string AssemblyFileVersion = "1.0";
    
    /// <summary>
    /// Assembly informational version
    /// </summary>
    public const string AssemblyInformationalVersion = "1.0.27f22a48";
}
