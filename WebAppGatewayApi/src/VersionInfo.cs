#pragma warning disable CS0169

struct VersionInfo
{
	public const string Year = "2019";

	/// <summary>
	/// AssemblyVersion must parse as up to four numeric parts, while the informational version may
	/// hold any text.
	/// </summary>
	public const string AssemblyVersion            = "1.0";
	public const string AssemblyFileVersion        = "1.0";
	public const string AssemblyInformationalVersion = "1.0.27f22a48";
}
