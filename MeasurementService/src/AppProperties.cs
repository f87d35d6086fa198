/*
 * Declares the measurement service's configuration keys with their defaults. On preload, it loads
 * the service's properties through the configuration client and writes the log token into an
 * AppSettings.config file beside the entry assembly.
 */
using ConfigurationService.Client;

namespace MeasurementService
{
    public class AppProperties : AppPropertiesBase
    {
        public static readonly PropertyDescriptor ServiceBaseUrl = new PropertyDescriptor("MeasurementService", "BaseUrl", "https://*:8085");
        public static readonly PropertyDescriptor ServiceName = new PropertyDescriptor("MeasurementService", "ServiceName", "Measurement Service");
        public static readonly PropertyDescriptor LogDbQueries = new PropertyDescriptor("MeasurementService", "LogDbQueries", "False");
        public static readonly PropertyDescriptor SpecStoreTenant = new PropertyDescriptor("MeasurementService", "SpecStoreTenant", "jalmetix.com");

        public static AppPropertiesBase Instance { get; set; }

        public override void Preload(bool invalidateCache = false)
        {
            // The base preload runs first, so the property lookups below use the refreshed values.
            base.Preload(invalidateCache);

            Client.NewPropertiesApi().GetProperties("MeasurementService", true);

            // The config path is built from the entry assembly's directory, not the working
            // directory.
            var assemblyPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
            var appSettingsConfigFilePath = System.IO.Path.Combine(assemblyPath, "AppSettings.config");

            UpdateConfigFile(appSettingsConfigFilePath, "Logentries.Token", GetProperty(LogEntriesToken).StringValue(), true);
        }
    }
}
