/// <summary>
/// These are const strings, so each use is replaced by its value at compile time and they can be
/// used in attribute arguments. AssemblyName, InternalName and DatabaseName differ in case or
/// suffix, so one cannot stand in for another.
/// </summary>
internal struct RebrandingInfo
{
    /// <summary>
    /// The name of the company producing this software.
    /// </summary>
    public const string Company = "Jalmetix AB";
    
    /// <summary>
    /// The copyright for this software.
    /// </summary>
    public const string Copyright = "Copyright ©Jalmetix AB 2019";
    
    /// <summary>
    /// The short name for this software.
    /// </summary>
    public const string ProductShortName = "DorriNo";

    /// <summary>
    /// The full name for this product.
    /// </summary>
    public const string ProductName = "Jalmetix DorriNo Pharma";

    /// <summary>
    /// The assembly product name for this software.
    /// </summary>
    public const string AssemblyName = "DorriNo";

    /// <summary>
    /// Kept apart from ProductName, so renaming either leaves the other unchanged.
    /// </summary>
    public const string IndicatorProductName = "Indicator 100";

    /// <summary>
    /// Kept apart from ProductShortName; changing one does not affect the other.
    /// </summary>
    public const string ThreatSpectShortName = "ThreatSpect";

    /// <summary>
    /// The contact name for the software owner.
    /// </summary>
    public const string ContactName = "Jalmetix";

    /// <summary>
    /// The URL to the supporting organisation.
    /// </summary>
    public const string ContactUrl = "http://www.jalmetix.example/contact/";

    /// <summary>
    /// The name of the product database.
    /// </summary>
    public const string DatabaseName = "dorrino.local";

    /// <summary>
    /// The product internal name.
    /// </summary>
    public const string InternalName = "dorrino";
}

/// <summary>
/// Provides rebranding data for the Indicator
/// Configurator
/// </summary>
internal struct NorriTorRebrandingInfo
{
    /// <summary>
    /// The name of the service related to this configurator
    /// </summary>
    public const string ServiceName = "Jalmetix Indicator Configurator";
    
    /// <summary>
    /// The description of the service.
    /// </summary>
    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they " +
                                             "are connected.";

    /// <summary>
    /// The name of the indicator of interest
    /// </summary>
    public const string IndicatorName = "Jalmetix 100 Indicator";
}

/// <summary>
/// Provides information on the current version and release.
/// </summary>
internal struct VersionInfo
{
    /// <summary>
    /// The calendar year for this software.
    /// </summary>
    public const string Year = "2019";

    /// <summary>
    /// The current software version
    /// </summary>
    public const string AssemblyVersion = "1.0";

    /// <summary>
    /// The current software version
    /// </summary>
    public const string AssemblyFileVersion = "1.0";

    /// <summary>
    /// The release version for release.
    /// </summary>
    public const string AssemblyInformationalVersion = "1.0.27f22a48";
}
