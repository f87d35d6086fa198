/// <summary>
/// Contains version and copyright information.
/// </summary>
internal struct VersionInfo
{
    /// <summary>
    /// The current year.
    /// </summary>
    public const string Year = "2019";

    /// <summary>
    /// The assembly version.
    /// </summary>
    public const string AssemblyVersion = "1.0";

    /// <summary>
    /// The assembly file version.
    /// </summary>
    public const string AssemblyFileVersion = "1.0";

    /// <summary>
    /// The assembly informational version.
    /// </summary>
    public const string AssemblyInformationalVersion = "1.0.27f22a48";
}
