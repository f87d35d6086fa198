/*
 * Groups naming strings as compile-time constants in two internal structs. RebrandingInfo holds
 * product, contact, database and internal names, and NorriTorRebrandingInfo holds a service's
 * name, description and indicator name.
 */
using System.Reflection;

// Change the values below to rebrand the generated product
internal struct RebrandingInfo
{
    public const string Company = "Jalmetix AB";
    public const string Copyright = "Copyright ©Jalmetix AB 2019";
    public const string ProductShortName = "DorriNo";
    public const string ProductName = "Jalmetix DorriNo Pharma";
    /// <summary>
    /// Defined from ProductShortName, so editing that constant renames the assembly too.
    /// </summary>
    public const string AssemblyName = ProductShortName;
    public const string IndicatorProductName = "Indicator 100";
    public const string ThreatSpectShortName = "ThreatSpect";

    public const string ContactName = "Jalmetix";
    public const string ContactUrl = "http://www.jalmetix.example/contact/";
    public const string DatabaseName = "dorrino.local";
    public const string InternalName = "dorrino";
}

internal struct NorriTorRebrandingInfo
{
    public const string ServiceName = "Jalmetix Indicator Configurator";
    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";
    public const string IndicatorName = "Jalmetix 100 Indicator";
}
