/// <summary>
/// Version constants; the informational version is AssemblyVersion plus a dotted suffix.
/// </summary>
internal struct VersionInfo
{
    public const string Year = "2019";

    public const string AssemblyVersion = "1.0";
    public const string AssemblyFileVersion = "1.0";

    public const string AssemblyInformationalVersion = AssemblyVersion + ".27f22a48";
}
