/// <summary>
/// Rebranding info.
/// 
/// PLACE ALL (RE)BRANDABLE VALUES AS CONSTANTS (PUBLIC) IN THIS FILE!
/// </summary>
internal struct RebrandingInfo
{
	/// <summary>
	/// These are compile-time constants, and their values are copied into every assembly that uses
	/// them. Rebuild those assemblies after any change.
	/// </summary>
	public const string Company = "Jalmetix AB";
	public const string Copyright = "Copyright ©Jalmetix AB 2019";

	public const string ProductShortName = "DorriNo";
	public const string ProductName = "Jalmetix DorriNo Pharma";

	public const string AssemblyName = "DorriNo";

	public const string IndicatorProductName = "Indicator 100";
	public const string ThreatSpectShortName = "ThreatSpect";

	public const string ContactName = "Jalmetix";
	public const string ContactUrl = "http://www.jalmetix.example/contact/";

	public const string DatabaseName = "dorrino.local";
	public const string InternalName = "dorrino";
}
