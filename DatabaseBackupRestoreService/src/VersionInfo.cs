/*
 * Holds compile-time year and assembly, file and informational version strings, excluded from code
 * coverage.
 */
using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
internal struct VersionInfo
{
    public const string Year = "2019";
    public const string AssemblyVersion = "1.0";
    public const string AssemblyFileVersion = "1.0";
    public const string AssemblyInformationalVersion = "1.0.27f22a48";
}
