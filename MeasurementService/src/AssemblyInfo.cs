using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Resources;
using MeasurementService.Helpers;

[assembly: AssemblyTitle(RebrandingInfo.ProductName)]
[assembly: AssemblyDescription("Service for performing measurements using Indicator analyzer devices.")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany(RebrandingInfo.Company)]
[assembly: AssemblyProduct(RebrandingInfo.ProductName)]
[assembly: AssemblyCopyright("Copyright ©" + RebrandingInfo.Company + " " + VersionInfo.Year)]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: ComVisible(false)]

// Version information
[assembly: AssemblyVersion(VersionInfo.AssemblyVersion)]
[assembly: AssemblyFileVersion(VersionInfo.AssemblyFileVersion)]
[assembly: AssemblyInformationalVersion(VersionInfo.AssemblyInformationalVersion)]

[assembly: NeutralResourcesLanguageAttribute("")]
