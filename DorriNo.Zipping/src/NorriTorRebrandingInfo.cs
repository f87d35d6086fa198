/// <summary>
/// Holds constant display strings: a service name, its description and the name of the indicator it
/// configures.
/// </summary>
internal struct NorriTorRebrandingInfo {
    public const string ServiceName = "Jalmetix Indicator Configurator";

    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";

    public const string IndicatorName = "Jalmetix 100 Indicator";
}
