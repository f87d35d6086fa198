using System.Linq;

/// <summary>
/// Holds rebranding-related constants. This file can be linked from other projects outside 
/// the solution in order to get consistent branding.
/// File updated as of 2017-07-27.
/// </summary>
internal struct RebrandingInfo
{
    // Common current values
    public const string Company = "Jalmetix AB";                        // Company name tag
    /// <summary>
    /// Const values are copied into each referencing assembly at compile time, so a change here
    /// reaches a linking project only after that project is rebuilt.
    /// </summary>
    public const string Copyright = "Copyright ©Jalmetix AB 2019";      // Copyright statement

    public const string ProductShortName = "DorriNo";                  // The generic DorriNo name (for general reflection / port of existing functionality)
    public const string ProductName = "Jalmetix DorriNo Pharma";       // The Jalmetix DorriNo brand
    public const string AssemblyName = "DorriNo";                      // Assembly name, pre-branding - jalmetix regexp
    public const string IndicatorProductName = "Indicator 100";         // Indicator product name

    // Permanent current values
    public const string ThreatSpectShortName = "ThreatSpect";           // ThreatSpect specific functionality tags
    public const string ContactName = "Jalmetix";                       // Name of support contact
    public const string ContactUrl = @"http://www.jalmetix.example/contact/"; // Support contact URL

    // Legacy values for backward compatibility
    public const string DatabaseName = "dorrino.local";                // Name of the DorriNo postgres database
    /// <summary>
    /// Kept under the legacy section apart from the current names, so changing the current branding
    /// leaves this value as it is.
    /// </summary>
    public const string InternalName = "dorrino";                      // Text within endpoint URLs where old branding remains.
}
