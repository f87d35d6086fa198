using System.Reflection;

// ReSharper disable once CheckNamespace
internal static class RebrandingInfo
{
    public const string Company = "Jalmetix AB";
    public const string Copyright = "Copyright ©Jalmetix AB 2019";

    public const string ProductShortName = "DorriNo";
    public const string ProductName = "Jalmetix " + ProductShortName + " Pharma";
    public const string AssemblyName = "DorriNo";
    public const string IndicatorProductName = "Indicator 100";
    public const string ThreatSpectShortName = "ThreatSpect";

    public const string ContactName = "Jalmetix";
    public const string ContactUrl = "http://www.vendor.example/contact/";
    /// <summary>
    /// This refers to InternalName declared below. Const order does not matter, so the value is
    /// "dorrino.local".
    /// </summary>
    public const string DatabaseName = InternalName + ".local";
    public const string InternalName = "dorrino";
}
