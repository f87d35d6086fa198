/// <summary>
/// Contains version information.
/// THIS IS A GENERATED CLASS, NOT TO BE MANUALLY EDITED.
/// </summary>
internal struct VersionInfo
{
    /// <summary>
    /// The copyright year.
    /// </summary>
    public const string Year = "2019";

    /// <summary>
    /// The assembly version.
    /// </summary>
    /// <remarks>
    ///  MSI/MSP: Major + Minor.
    /// </remarks>
    public const string AssemblyVersion = "1.0";

    /// <summary>
    /// The file version.
    /// </summary>
    /// <remarks>
    ///  MSI/MSP: Major + Minor.
    /// </remarks>
    public const string AssemblyFileVersion = "1.0";

	/// <summary>
    /// The informational version.
    /// </summary>
    /// <remarks>
    ///  MSI/MSP: Major + Minor + Patch.
    /// </remarks>
	public const string AssemblyInformationalVersion = "1.0.27f22a48";
}
