/*
 * Declares the CaseReportService configuration properties with their default values. On preload it
 * fetches the service's properties through the configuration client, then writes the log token
 * into the AppSettings.config file that sits beside the entry assembly.
 */
using System.IO;
using System.Reflection;
using DorriNo.Common;
using ConfigurationService.Client;

namespace CaseReportService
{
    public class AppProperties : AppPropertiesBase
    {
        public static AppPropertiesBase Instance { get; set; }

        /// <summary>
        /// Stored under the key BaseUrl rather than the field name; the default listens over https
        /// on port 8087 on any host.
        /// </summary>
        public static readonly PropertyDescriptor ServiceBaseUrl = new PropertyDescriptor("CaseReportService", "BaseUrl", "https://*:8087");

        public static readonly PropertyDescriptor ServiceName = new PropertyDescriptor("CaseReportService", nameof(ServiceName), "CaseReport Service");

        /// <summary>
        /// Read with BoolValue in AutofacConfig and passed to each tenant database factory.
        /// </summary>
        public static readonly PropertyDescriptor LogDbQueries = new PropertyDescriptor("CaseReportService", nameof(LogDbQueries), "False");

      public override void Preload(bool invalidateCache = false)
        {
            base.Preload(invalidateCache);

            Client.NewPropertiesApi()
                         .GetProperties("CaseReportService", true);


            var settingsFile = Path.Combine(
                                          Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), 
                                          "AppSettings.config");
            
          
          
          UpdateConfigFile(settingsFile, "Logentries.Token", GetProperty(LogEntriesToken).StringValue(), true);
          
        }
    }
}
