/// <summary>
/// Version and year information about the version of the product.
/// </summary>
internal struct VersionInfo
{
    // The copyright year associated to the product.
    public const string Year = "2019";

    /// <summary>
    /// Defines version specifically added on UI of the product. Don't use this version as validation currently.
    /// </summary>
    public const string AssemblyVersion = "1.0";

    /// <summary>
    /// Defines version specifically added on UI of the product. Don't use this version as validation currently.
    /// </summary>
    public const string AssemblyFileVersion = "1.0";

    /// <summary>
    /// Defines version for specific build. This version can be used primarily to distinguish between releases of different builds.
    /// </summary>
    public const string AssemblyInformationalVersion = "1.0.27f22a48";
}
