/// <summary>
/// Compile-time year and version strings, kept together as constants.
/// </summary>
internal struct VersionInfo
{
    public const string Year = "2019";
    public const string AssemblyVersion = "1.0";
    public const string AssemblyFileVersion = "1.0";
    public const string AssemblyInformationalVersion = "1.0.27f22a48";
}
