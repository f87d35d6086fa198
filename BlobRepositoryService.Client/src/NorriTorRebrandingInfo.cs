/// <summary>
/// Rebranding info for Jalmetix Indicator Configurator.
/// 
/// PLACE ALL (RE)BRANDABLE VALUES AS CONSTANTS (PUBLIC) IN THIS FILE!
/// </summary>
internal struct NorriTorRebrandingInfo
{
	/// <summary>
	/// Like RebrandingInfo, these constants are inlined into callers, so rebuild every user after
	/// editing them.
	/// </summary>
	public const string ServiceName = "Jalmetix Indicator Configurator";
	public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";

	public const string IndicatorName = "Jalmetix 100 Indicator";
}
