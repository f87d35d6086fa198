using System.Linq;

/// <summary>
/// Holds rebranding-related constants shared between Jalmetix Indicator Configurator Program and windows Service.
/// This file can be linked from other projects outside 
/// the solution in order to get consistent branding.
/// File updated as of 2017-07-27.
/// </summary>
internal struct NorriTorRebrandingInfo
{
    /// <summary>
    /// Both the program and the service compile these constants in, so both must be rebuilt to pick
    /// up a change.
    /// </summary>
    public const string ServiceName = "Jalmetix Indicator Configurator";
    public const string ServiceDescription = "Configures the network settings of Jalmetix Indicators when they are connected.";
    public const string IndicatorName = "Jalmetix 100 Indicator";
}
