/*
 * Stores build metadata and version strings as assembly attributes and as matching constants. The
 * Version metadata repeats AssemblyInformationalVersion as a literal.
 */
[assembly: System.Reflection.AssemblyMetadata("BuildDate", "")]
[assembly: System.Reflection.AssemblyMetadata("Version", "1.0.27f22a48")]
internal struct VersionInfo
{
    public const string Year = "2019";
    public const string AssemblyVersion = "1.0";
    public const string AssemblyFileVersion = "1.0";
    public const string AssemblyInformationalVersion = "1.0.27f22a48";
}
