/// <summary>
/// Holds constant display strings for the configuration service and the indicator it configures.
/// </summary>
struct NorriTorRebrandingInfo
{
	public const string ServiceName = "Jalmetix Indicator Configurator";
	public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";
	public const string IndicatorName = "Jalmetix 100 Indicator";
}
