/// <summary>
/// Holds product naming and contact strings as compile-time constants, so other code can use them
/// in attributes and other constant expressions.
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
	public const string ContactUrl = "http://www.vendor.example/contact/";
	public const string DatabaseName = "dorrino.local";
	public const string InternalName = "dorrino";
}

/// <summary>
/// A second set of display texts for a separate configuration service: the service name, its
/// description and the indicator device name.
/// </summary>
internal struct NorriTorRebrandingInfo
{
	public const string ServiceName = "Jalmetix Indicator Configurator";
	public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";
	public const string IndicatorName = "Jalmetix 100 Indicator";
}
