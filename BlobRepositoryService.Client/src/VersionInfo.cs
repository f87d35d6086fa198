/// <summary>
/// Version info.
/// 
/// PLACE ALL (RE)BRANDABLE VALUES AS CONSTANTS (PUBLIC) IN THIS FILE!
/// </summary>
internal struct VersionInfo
{
	public const string Year = "2019";
	/// <summary>
	/// These are inlined constants, so consumers keep the old values until they are rebuilt.
	/// </summary>
	public const string AssemblyVersion = "1.0";
	public const string AssemblyFileVersion = "1.0";
	public const string AssemblyInformationalVersion = "1.0.27f22a48";
}
