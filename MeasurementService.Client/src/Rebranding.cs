// This file is generated from Rebranding.Templates folder. Do not modify it manually, since your changes will be overwritten. 
// Rebrand script should be run instead.

#pragma warning disable 1591

internal struct RebrandingInfo
{
    /// <summary>
    /// These are constants, so every assembly that reads them embeds the value at build time. After
    /// regenerating, rebuild those assemblies as well.
    /// </summary>
    public const string Company = "Jalmetix AB";
    public const string Copyright = "Copyright ©Jalmetix AB 2019";
    public const string ProductShortName = "DorriNo";
    public const string ProductName = "Jalmetix DorriNo Pharma";
    public const string AssemblyName = "DorriNo";
    public const string IndicatorProductName = "Indicator 100";
    public const string ThreatSpectShortName = "ThreatSpect";
    public const string ContactName = "Jalmetix";
    public const string ContactUrl = "http://www.jalmetix.com/contact/";
    public const string DatabaseName = "dorrino.local";
    public const string InternalName = "dorrino";
}

/// <summary>
/// Same build-time embedding as above applies to these values.
/// </summary>
internal struct NorriTorRebrandingInfo
{
    public const string ServiceName = "Jalmetix Indicator Configurator";
    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";
    public const string IndicatorName = "Jalmetix 100 Indicator";
}
#pragma warning restore 1591
