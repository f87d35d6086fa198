/*
 * Stamps the assembly metadata from the constants in RebrandingInfo and VersionInfo. Attribute
 * arguments must be compile-time constants, so every value here is a const and the joined strings
 * are folded at compile time.
 */
#pragma warning disable CS0169
using System.Reflection;

[assembly:AssemblyCompany(RebrandingInfo.Company)]
[assembly:AssemblyConfiguration(" ")]
[assembly:AssemblyCopyright(RebrandingInfo.Copyright)]
[assembly:AssemblyCulture("")]
[assembly:AssemblyDescription(RebrandingInfo.ProductName)]
[assembly:AssemblyFileVersion(VersionInfo.AssemblyFileVersion)]
[assembly:AssemblyInformationalVersion(VersionInfo.AssemblyInformationalVersion)]
[assembly:AssemblyProduct(RebrandingInfo.ProductName)]
[assembly:AssemblyTitle(RebrandingInfo.ProductName)]
[assembly:AssemblyTrademark("")]
[assembly:AssemblyVersion(VersionInfo.AssemblyVersion)]

struct RebrandingInfo
{
	public const string Company = "Jalmetix AB";
	public const string Copyright = "Copyright ©Jalmetix AB " + VersionInfo.Year;
	public const string ProductShortName = "DorriNo";
	/// <summary>
	/// Built from ProductShortName, which also supplies AssemblyName. Renaming the short name
	/// changes the product, title and description attributes together.
	/// </summary>
	public const string ProductName = "Jalmetix " + ProductShortName + " Pharma";
	public const string AssemblyName = ProductShortName;
	public const string IndicatorProductName = "Indicator 100";
	public const string ThreatSpectShortName = "ThreatSpect";
	public const string ContactName = "Jalmetix";
	public const string ContactUrl = "http://www.jalmetix.example/contact/";
	public const string DatabaseName = "dorrino.local";
	public const string InternalName = "dorrino";
}
