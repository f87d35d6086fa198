/*
 * Declares the service's configuration keys with their defaults under the AuditLogService group.
 * On preload, after the base class loads, it requests that group from the configuration client and
 * writes the Logentries.Token value into AppSettings.config.
 */
using System.IO;
using System.Reflection;
using ConfigurationService.Client;

namespace AuditLogService
{
    public class AppProperties : AppPropertiesBase
    {
        public static readonly PropertyDescriptor ServiceBaseUrl = new PropertyDescriptor("AuditLogService", "BaseUrl", "https://*:8089");
        public static readonly PropertyDescriptor ServiceName = new PropertyDescriptor("AuditLogService", "ServiceName", "AuditLog Service");
        /// <summary>
        /// Stored as the text "False"; AutofacConfig reads it with BoolValue to set query logging
        /// on the tenant database factory.
        /// </summary>
        public static readonly PropertyDescriptor LogDbQueries = new PropertyDescriptor("AuditLogService", "LogDbQueries", "False");

        public static AppPropertiesBase Instance { get; set; }

        public override void Preload(bool invalidateCache = false)
        {
            base.Preload(invalidateCache);

            Client.NewPropertiesApi().GetProperties("AuditLogService", true);

            // The path comes from the entry assembly's location, so the config file is the one
            // beside the started executable, not one in the working directory.
            var assemblyDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            var appSettingsPath = Path.Combine(assemblyDir, "AppSettings.config");

            UpdateConfigFile(appSettingsPath, "Logentries.Token", GetProperty(LogEntriesToken).StringValue(), true);
        }
    }
}
