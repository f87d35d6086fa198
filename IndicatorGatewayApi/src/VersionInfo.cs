/*
 * Holds the year and the assembly, file and informational version strings as compile-time
 * constants.
 */
using System.Reflection;

// ReSharper disable once CheckNamespace
internal static class VersionInfo
{
    public const string Year = "2019";

    public const string AssemblyVersion = "1.0";

    public const string AssemblyFileVersion = "1.0";

    public const string AssemblyInformationalVersion = "1.0.27f22a48";
}
