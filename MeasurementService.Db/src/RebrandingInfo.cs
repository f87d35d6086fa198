/// <summary>
/// Contains branding information.
/// THIS IS A GENERATED CLASS, NOT TO BE MANUALLY EDITED.
/// </summary>
internal struct RebrandingInfo
{
    /// <summary>
    /// The company of the dorrino.local product.
    /// </summary>
    public const string Company = "Jalmetix AB";

    /// <summary>
    /// The copyright notice of the dorrino.local product.
    /// </summary>
    public const string Copyright = "Copyright ©Jalmetix AB 2019";

    /// <summary>
    /// The short hand version of the DorriNo product name.
    /// </summary>
    public const string ProductShortName = "DorriNo";

    /// <summary>
    /// The full name of the DorriNo product name.
    /// </summary>
    public const string ProductName = "Jalmetix DorriNo Pharma";

    /// <summary>
    /// The assembly name of DorriNo.
    /// </summary>
    public const string AssemblyName = "DorriNo";

    /// <summary>
    /// The DorriNo indicator product name.
    /// </summary>
    public const string IndicatorProductName = "Indicator 100";

    /// <summary>
    /// The ThreatSpect short name.
    /// </summary>
    public const string ThreatSpectShortName = "ThreatSpect";

    /// <summary>
    /// Name displayed in the Help menu.
    /// </summary>
    public const string ContactName = "Jalmetix";

    /// <summary>
    /// The contact URL.
    /// </summary>
    public const string ContactUrl = "http://www.vendor.example/contact/";

    /// <summary>
    /// The name of the apache tomcat database.
    /// </summary>
    public const string DatabaseName = "dorrino.local";

    /// <summary>
    /// The internal name of the DorriNo application.
    /// </summary>
    /// <remarks>
    /// This is used, for example, in the user's temporary directory.
    /// Do not change unless you know what you are doing.
    /// </remarks>
    public const string InternalName = "dorrino";
}
