using System;
using System.IO.Abstractions;
using System.Reflection;

using string_t = System.String;

// ReSharper disable once InconsistentNaming
internal struct RebrandingInfo
{
    // Company Information
    public const string_t Company = "Jalmetix AB";
    public const string_t Copyright = "Copyright ©Jalmetix AB 2019";

    // DorriNo
    public const string_t ProductShortName = "DorriNo";
    /// <summary>
    /// Composes to "Jalmetix DorriNo Pharma". Const concatenation is folded at compile time.
    /// </summary>
    public const string_t ProductName = "Jalmetix " + ProductShortName + " Pharma";
    /// <summary>
    /// Equals ProductShortName, so changing the short name renames the assembly too.
    /// </summary>
    public const string_t AssemblyName = ProductShortName;
    public const string_t IndicatorProductName = "Indicator 100";
    public const string_t ThreatSpectShortName = "ThreatSpect";

    // Contact
    public const string_t ContactName = "Jalmetix";
    public const string_t ContactUrl = "http://www.jalmetix.example/contact/";

    // Other
    public const string_t DatabaseName = "dorrino.local";
    public const string_t InternalName = "dorrino";
}

// ReSharper disable once InconsistentNaming
internal struct NorriTorRebrandingInfo
{
    // Service
    public const string_t ServiceName = "Jalmetix Indicator Configurator";
    public const string_t ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";

    // Indicator
    public const string_t IndicatorName = "Jalmetix 100 Indicator";
}

// ReSharper disable once InconsistentNaming
internal struct VersionInfo
{
    public const string_t Year = "2019";
    public const string_t AssemblyVersion = "1.0";
    public const string_t AssemblyFileVersion = "1.0";
    /// <summary>
    /// Only this version carries a suffix after major.minor. The other two stay plain.
    /// </summary>
    public const string_t AssemblyInformationalVersion = "1.0.27f22a48";
}
