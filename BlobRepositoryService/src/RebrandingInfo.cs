// Custom assembly specific properties
internal struct RebrandingInfo {

    /// <summary>
    /// The vendor of the product.
    /// </summary>
    public const string Company = "Jalmetix AB";

    /// <summary>
    /// The copyright notice for the software.
    /// </summary>
    public const string Copyright = "Copyright ©Jalmetix AB 2019";

    /// <summary>
    /// The name of the product without the vendor name (for use in custom property 'AssemblyProductShortName')
    /// </summary>
    public const string ProductShortName = "DorriNo";

    /// <summary>
    /// The name of the product (for use in property 'AssemblyProduct')
    /// </summary>
    public const string ProductName = "Jalmetix DorriNo Pharma";

    /// <summary>
    /// The name of the entry assembly  (for use in properties 'AssemblyTitle' and 'OriginalFilename')
    /// </summary>
    public const string AssemblyName = "DorriNo";

    /// <summary>
    /// The name of the product only used by the indicator (for use in property 'UIProduct')
    /// </summary>
    public const string IndicatorProductName = "Indicator 100";

    /// <summary>
    /// The short name used in version and copyright strings.
    /// </summary>
    public const string ThreatSpectShortName = "ThreatSpect";

    /// <summary>
    /// The text to display as contact (The text of the link displayed in the about dialog)
    /// </summary>
    public const string ContactName = "Jalmetix";

    /// <summary>
    /// The link of the contact (the url embedded in the link in the about dialog)
    /// </summary>
    public const string ContactUrl = @"http://www.jalmetix.example/contact/";

    /// <summary>
    /// The database name.
    /// </summary>
    public const string DatabaseName = @"dorrino.local";

    /// <summary>
    /// The name for all internal systems, including databases and certificate thumbprints.
    /// </summary>
    public const string InternalName = @"dorrino";
}
