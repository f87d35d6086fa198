/// <summary>
/// Contains branding information.
/// THIS IS A GENERATED CLASS, NOT TO BE MANUALLY EDITED.
/// </summary>
internal struct NorriTorRebrandingInfo
{
    /// <summary>
    /// The name of the Jalmetix indicator configurator service.
    /// </summary>
    public const string ServiceName = "Jalmetix Indicator Configurator";
    
    /// <summary>
    /// The description of the Jalmetix indicator configurator service.
    /// </summary>
    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they " +
										"are connected.";
    
    /// <summary>
    /// The product name of the Jalmetix indicator.
    /// </summary>
    public const string IndicatorName = "Jalmetix 100 Indicator";
}
