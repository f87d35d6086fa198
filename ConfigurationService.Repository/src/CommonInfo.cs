[assembly: System.Reflection.AssemblyDescription(VersionInfo.AssemblyVersion)]
[assembly: System.Reflection.AssemblyConfiguration("")]
[assembly: System.Reflection.AssemblyCompany(RebrandingInfo.Company)]
[assembly: System.Reflection.AssemblyProduct(RebrandingInfo.ProductName)]
[assembly: System.Reflection.AssemblyCopyright(RebrandingInfo.Copyright)]
[assembly: System.Reflection.AssemblyTrademark("")]
[assembly: System.Reflection.AssemblyCulture("")]

[assembly: System.Runtime.InteropServices.ComVisible(false)]

[assembly: System.Resources.NeutralResourcesLanguage("en-US")]

[assembly: System.Reflection.AssemblyFileVersion(VersionInfo.AssemblyFileVersion)]
[assembly: System.Reflection.AssemblyInformationalVersion(VersionInfo.AssemblyInformationalVersion)]

internal struct RebrandingInfo
{
    public const string Company = "Jalmetix AB";
    public const string Copyright = "Copyright ©" + Company + " " + VersionInfo.Year;

    public const string ProductShortName = "DorriNo";
    public const string ProductName = "Jalmetix " + ProductShortName + " Pharma";

    public const string AssemblyName = "DorriNo";

    public const string IndicatorProductName = "Indicator 100";
    public const string ThreatSpectShortName = "ThreatSpect";

    public const string ContactName = "Jalmetix";
    public const string ContactUrl = "http://www.jalmetix.example/contact/";

    public const string DatabaseName = "dorrino.local";

    public const string InternalName = "dorrino";
}

/// <summary>
/// Names and description text for the configurator service; the assembly attributes above do not
/// use them.
/// </summary>
internal struct NorriTorRebrandingInfo
{
    public const string ServiceName = "Jalmetix Indicator Configurator";

    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";

    public const string IndicatorName = "Jalmetix 100 Indicator";
}

internal struct VersionInfo
{
    public const string Year = "2019";

    public const string AssemblyVersion = "1.0";

    public const string AssemblyFileVersion = "1.0";

    /// <summary>
    /// Appends the commit identifier from ThisAssembly.Git, giving the form 1.0.&lt;commit&gt;. The
    /// attribute accepts it only because that identifier is itself a compile-time constant.
    /// </summary>
    public const string AssemblyInformationalVersion = "1.0" + "." + ThisAssembly.Git.Commit;
}
