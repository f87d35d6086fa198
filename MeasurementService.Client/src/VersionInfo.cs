// File was generated from VerstionInfoTemplate.cs, do not modify this file manually 

internal struct VersionInfo
{
    /// <summary>
    /// Constant values are embedded in callers at build time, so rebuild after regenerating.
    /// </summary>
    public const string Year = "2019";
    public const string AssemblyVersion = "1.0";
    public const string AssemblyFileVersion = "1.0";
    public const string AssemblyInformationalVersion = "1.0.27f22a48";
}
