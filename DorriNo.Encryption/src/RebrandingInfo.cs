/// <summary>
/// Groups compile-time branding strings for the company, product, contact and database names, so
/// every use reads from one place.
/// </summary>
internal struct RebrandingInfo
{
    public  const string Company                       = "Jalmetix AB";
    /// <summary>
    /// Built at compile time from Company and VersionInfo.Year, so changing either one updates this
    /// text.
    /// </summary>
    public  const string Copyright                      = "Copyright ©" + Company + " " + VersionInfo.Year;
    public  const string ProductShortName               = "DorriNo";
    public  const string ProductName                    = "Jalmetix " + ProductShortName + " Pharma";
    public  const string AssemblyName                   = "DorriNo";
    public  const string IndicatorProductName           = "Indicator 100";
    public  const string ThreatSpectShortName           = "ThreatSpect";
    public  const string ContactName                    = "Jalmetix";
    public  const string ContactUrl                     = "http://www.jalmetix.example/contact/";
    public  const string DatabaseName = "dorrino.local";
    public const string InternalName = "dorrino";
}

/// <summary>
/// Separate branding for the indicator configuration service: its service name, its description and
/// the indicator's display name.
/// </summary>
internal struct NorriTorRebrandingInfo
{
    public const string ServiceName = "Jalmetix Indicator Configurator";
    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";
    public const string IndicatorName = "Jalmetix 100 Indicator";
}
