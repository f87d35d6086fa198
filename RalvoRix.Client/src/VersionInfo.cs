/// <summary>
/// Holds assembly version strings as constants visible only inside this assembly.
/// </summary>
internal struct VersionInfo
{
	public const string Year = "2019";
	public const string AssemblyVersion = "1.0";
	public const string AssemblyFileVersion = "1.0";
	public const string AssemblyInformationalVersion = "1.0.27f22a48";
}
