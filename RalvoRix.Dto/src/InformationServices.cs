/// <summary>
/// Naming and branding strings held as const fields in three internal structs declared outside any
/// namespace. The structs have no instance data and serve only as containers for the names. Because
/// the fields are internal, they are visible only within this assembly. Because they are const,
/// their values are embedded wherever they are used.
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

/// <summary>
/// Naming and description strings for a separate service and for the device, kept apart from the
/// general branding constants.
/// </summary>
internal struct NorriTorRebrandingInfo
{
    public const string ServiceName = "Jalmetix Indicator Configurator";
    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";
    public const string IndicatorName = "Jalmetix 100 Indicator";
}

/// <summary>
/// Version strings. Because they are const, they can be used as attribute arguments, which must be
/// compile-time constants.
/// </summary>
internal struct VersionInfo
{
    public const string Year = "2019";
    public const string AssemblyVersion = "1.0";
    public const string AssemblyFileVersion = "1.0";
    public const string AssemblyInformationalVersion = "1.0.27f22a48";
}
