// ReSharper disable once CheckNamespace
// ReSharper disable InconsistentNaming

internal struct NorriTorRebrandingInfo
{
    public const string ServiceName = "Jalmetix Indicator Configurator";
    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";
    public const string IndicatorName = "Jalmetix 100 Indicator";
}

internal struct VersionInfo
{
    public const string Year = "2019";
    public const string AssemblyVersion = "1.0";
    public const string AssemblyFileVersion = "1.0";
    public const string AssemblyInformationalVersion = "1.0.27f22a48";
}
