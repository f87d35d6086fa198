// ReSharper disable once InconsistentNaming
internal struct VersionInfo
{
    public const string Year = "2019";
    public const string AssemblyVersion = "1.0";
    public const string AssemblyFileVersion = "1.0";
    /// <summary>
    /// Appends a fixed suffix to AssemblyVersion after a dot, so changing AssemblyVersion changes
    /// this string too.
    /// </summary>
    public const string AssemblyInformationalVersion = AssemblyVersion + ".27f22a48";
}
