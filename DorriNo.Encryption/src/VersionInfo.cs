internal struct VersionInfo
{
    public  const string Year = "2019";
    public  const string AssemblyVersion            = "1.0";
    /// <summary>
    /// Always equals AssemblyVersion.
    /// </summary>
    public  const string AssemblyFileVersion        = AssemblyVersion;
    public  const string AssemblyInformationalVersion = "1.0.27f22a48";
}
