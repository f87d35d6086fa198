using System;
using System.IO.Abstractions;
using System.Reflection;

// ReSharper disable once InconsistentNaming
internal struct RebrandingInfo
{
    // Company Information
    public const string Company = "Jalmetix AB";
    public const string Copyright = "Copyright ©Jalmetix AB 2019";

    // DorriNo
    public const string ProductShortName = "DorriNo";
    /// <summary>
    /// Composes to "Jalmetix DorriNo Pharma". Const concatenation is folded at compile time.
    /// </summary>
    public const string ProductName = "Jalmetix " + ProductShortName + " Pharma";
    /// <summary>
    /// Equals ProductShortName, so changing the short name renames the assembly too.
    /// </summary>
    public const string AssemblyName = ProductShortName;
    public const string IndicatorProductName = "Indicator 100";
    public const string ThreatSpectShortName = "ThreatSpect";

    // Contact
    public const string ContactName = "Jalmetix";
    public const string ContactUrl = "http://www.jalmetix.example/contact/";

    // Other
    public const string DatabaseName = "dorrino.local";
    public const string InternalName = "dorrino";
}

// ReSharper disable once InconsistentNaming
internal struct NorriTorRebrandingInfo
{
    // Service
    public const string ServiceName = "Jalmetix Indicator Configurator";
    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";

    // Indicator
    public const string IndicatorName = "Jalmetix 100 Indicator";
}

// ReSharper disable once InconsistentNaming
internal struct VersionInfo
{
    public const string Year = "2019";
    public const string AssemblyVersion = "1.0";
    public const string AssemblyFileVersion = "1.0";
    /// <summary>
    /// Only this version carries a suffix after major.minor. The other two stay plain.
    /// </summary>
    public const string AssemblyInformationalVersion = "1.0.27f22a48";
}
