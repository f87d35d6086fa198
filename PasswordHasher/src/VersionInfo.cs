using System;

/// <summary>
/// Version info for Jalmetix DorriNo.
/// </summary>
internal struct VersionInfo
{
    public const string Year = "2019";

    /// <summary>
    /// These carry only Major.Minor; anything further appears only in the informational version.
    /// </summary>
    public const string AssemblyVersion = "1.0";
    public const string AssemblyFileVersion = "1.0";
    public const string AssemblyInformationalVersion = "1.0.27f22a48";
    // Formatting Version: Major.Minor.HG revnum.HG last-commit-changeset-hash
}
