internal struct VersionInfo
{
    public const string Year = @"2019";
    public const string AssemblyVersion = @"1.0";           // used to set the version in installers
    public const string AssemblyFileVersion = @"1.0";       // used to set the version in .Net assemblies
    public const string AssemblyInformationalVersion = @"1.0.27f22a48";
}
