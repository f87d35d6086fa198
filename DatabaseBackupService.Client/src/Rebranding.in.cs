internal struct RebrandingInfo
{
    public const string Company = @"Jalmetix AB"; // the company name for product details
    public const string Copyright = "Copyright ©" + RebrandingInfo.Company + " " + VersionInfo.Year; // the copyright details for product details
    public const string ProductShortName = @"DorriNo";                 // the product's short name (used in DorriNo, a constrained version of the full name)
    public const string ProductName = @"Jalmetix " + RebrandingInfo.ProductShortName + " Pharma"; // the product name for product details
    public const string AssemblyName = @"DorriNo"; // the assembly names written to the Windows registry and app setting names
    public const string IndicatorProductName = @"Indicator 100"; // the name of the Jalmetix indicator if not ThreatSpect
    public const string ThreatSpectShortName = @"ThreatSpect"; // the short name of ThreatSpect if used
    public const string ContactName = @"Jalmetix"; // the person to contact in the product details (e.g. company or person name)
    public const string ContactUrl = @"http://www.vendor.example/contact/"; // the company details URL for the product details
    /// <summary>
    /// InternalName with ".local" appended. The order of consts within a type does not matter, so
    /// using the later declaration is fine. Renaming InternalName also renames the database.
    /// </summary>
    public const string DatabaseName = RebrandingInfo.InternalName + ".local"; // the name of the database holding DorriNo tables
    public const string InternalName = @"dorrino"; // the product name internally to function variable and script/batch names (not visible to users)
}
