internal struct VersionInfo
{
	// keep as string constants not computed on the fly to improve constant value usage in compile time
    public const string Year = "2019";
    public const string AssemblyVersion = "1.0";
    public const string AssemblyFileVersion = "1.0";
    public const string AssemblyInformationalVersion = "1.0.27f22a48";
}
