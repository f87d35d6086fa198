// Custom assembly specific properties
internal struct VersionInfo {
    /// <summary>
    /// Constants for the assembly version attributes; the informational version adds a suffix to
    /// the two-part version.
    /// </summary>
    public const string Year = "2019";
    /// <summary>
    /// The version of the assembly.
    /// </summary>
    public const string AssemblyVersion = "1.0";

    /// <summary>
    /// The file version of the assembly.
    /// </summary>
    public const string AssemblyFileVersion = "1.0";

    /// <summary>
    /// The informational assembly version.
    /// </summary>
    public const string AssemblyInformationalVersion = "1.0.27f22a48";
}
