/*
 * Declares the configuration keys for the "RalvoRix" group, each with a string default that
 * applies when nothing is configured. Numeric and boolean defaults are stored as text and are
 * parsed by whoever reads them; AutofacConfig, for example, reads LogDbQueries with BoolValue.
 * Preload fills the base cache, loads the whole group in one call, and then copies the log token
 * into AppSettings.config beside the entry executable.
 */
using ConfigurationService.Client;
using System.IO;
using System.Reflection;

namespace RalvoRix
{ 
    /// <summary>
    /// Configuration descriptors for this service. Each one pairs the "RalvoRix" group and a key
    /// with the default used when no value is configured.
    /// </summary>
    public class AppProperties : AppPropertiesBase
    {
        /// <summary>
        /// The shown code never assigns this, so it stays null until startup code sets it.
        /// </summary>
        public static AppProperties Instance { get; set; }
        /// <summary>
        /// The asterisk host in this OWIN-style URL binds every host name on port 8084.
        /// </summary>
        public static readonly PropertyDescriptor ServiceBaseUrl = new PropertyDescriptor("RalvoRix", "BaseUrl", "https://*:8084");
        public static readonly PropertyDescriptor ServiceName = new PropertyDescriptor("RalvoRix", "ServiceName", "RalvoRix");
        public static readonly PropertyDescriptor IndicatorPassword = new PropertyDescriptor("RalvoRix", "IndicatorPassword", "<indicator-password>");
        public static readonly PropertyDescriptor DefaultTenant = new PropertyDescriptor("RalvoRix", "DefaultTenant", "company.example");
        /// <summary>
        /// Stored as the string "10"; each interval default below is likewise an integer written as
        /// text and parsed by its reader.
        /// </summary>
        public static readonly PropertyDescriptor HeartbeatInterval = new PropertyDescriptor("RalvoRix", "HeartbeatInterval", 10.ToString());
        public static readonly PropertyDescriptor OnlineTimeSeconds = new PropertyDescriptor("RalvoRix", "OnlineTimeSeconds", 20.ToString());
        public static readonly PropertyDescriptor GetConfigInterval = new PropertyDescriptor("RalvoRix", "GetConfigInterval", 60.ToString());
        public static readonly PropertyDescriptor GetMeasurementHeadsInterval = new PropertyDescriptor("RalvoRix", "GetMeasurementHeadsInterval", 60.ToString());
        public static readonly PropertyDescriptor GetLibraryHeadsInterval = new PropertyDescriptor("RalvoRix", "GetLibraryHeadsInterval", 600.ToString());
        public static readonly PropertyDescriptor ReadMasterConnectionString = new PropertyDescriptor("RalvoRix", "ReadDatabaseConnectionString", "Data Source=.\\SQLEXPRESS;Initial Catalog=DorriNoIndicators;User Id=cd_jalmetix_r;Password=<password>");
        public static readonly PropertyDescriptor WriteMasterConnectionString = new PropertyDescriptor("RalvoRix", "WriteDatabaseConnectionString", "Data Source=.\\SQLEXPRESS;Initial Catalog=DorriNoIndicators;User Id=cd_jalmetix_rw;Password=<password>");
        /// <summary>
        /// false.ToString() gives "False", which BoolValue reads when the database factories are
        /// resolved.
        /// </summary>
        public static readonly PropertyDescriptor LogDbQueries = new PropertyDescriptor("RalvoRix", "LogDbQueries", false.ToString());

        /// <summary>
        /// The base preload runs first, so the group fetch and token lookup below happen after
        /// shared settings are loaded.
        /// </summary>
        public override void Preload(bool invalidateCache = false)
        {
            base.Preload(invalidateCache);
            // Preload all configuration properties within this assembly, in order to cache them.
            Client.NewPropertiesApi().GetProperties("RalvoRix", true);

            // Now update the AppSettings.config file with the properties that other services need.
            string configFile = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "AppSettings.config");
            // LogEntriesToken is inherited from AppPropertiesBase. The file path depends on
            // GetEntryAssembly, which can be null when there is no managed entry point, for
            // example in some test hosts.
            UpdateConfigFile(configFile, "Logentries.Token", GetProperty(LogEntriesToken).StringValue(), true);
        }
    }
}
