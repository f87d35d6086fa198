/*
 * Holds version strings as compile-time constants. AssemblyVersion and AssemblyFileVersion share
 * one value, which AssemblyInformationalVersion extends.
 */
using System.Reflection;

internal struct VersionInfo
{
    public const string Year = "2019";
    public const string AssemblyVersion = "1.0";
    public const string AssemblyFileVersion = "1.0";
    public const string AssemblyInformationalVersion = "1.0.27f22a48";
}
