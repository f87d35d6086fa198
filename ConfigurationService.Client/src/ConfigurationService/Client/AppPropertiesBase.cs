/*
 * Gives application settings classes a shared base that reads the configuration service's
 * addresses from connection strings, builds a client and returns property values by descriptor.
 * The static descriptors pair a realm and key with a fallback value that the client returns when
 * the service supplies none. Construction first makes a throwaway client to read the pool size
 * setting, then builds the kept client with that value. Preload can clear the client's cache and
 * then loads the Services and Logging realms, and UpdateConfigFile separately rewrites matching
 * appSettings entries in an XML file.
 */
using System.Configuration;
using System.Xml.Linq;
using ConfigurationService.Dto;
using log4net;

namespace ConfigurationService.Client {
    public class AppPropertiesBase 
    {
        /// <summary>
        /// Passed to the client as its fallback address, used after the primary one fails.
        /// </summary>
        protected string ServiceUrl { get; set; }
        /// <summary>
        /// Tried first by the client, with a short timeout.
        /// </summary>
        protected string PrimaryServiceUrl { get; set; }
        /// <summary>
        /// Null when the constructor received a null service address; GetProperty, LoadRealm and
        /// Preload dereference it without a check.
        /// </summary>
        protected ConfigurationServiceClient Client { get; set; }

        /// <summary>
        /// Each descriptor gives realm, then key, then the value used when the lookup yields
        /// nothing; the realm groups keys so that LoadRealm can fetch them together.
        /// </summary>
        public static readonly PropertyDescriptor ServerId = new PropertyDescriptor("Environment",
           "ServerId", "DorriNoStandalone");
        public static readonly PropertyDescriptor ServerName = new PropertyDescriptor("Environment",
            "ServerName", "DorriNo Standalone");
        public static readonly PropertyDescriptor UseTimer = new PropertyDescriptor("Services",
            "UseTimer",
            "True");
        /// <summary>
        /// Read in the constructor through IntValue, so its stored value must parse as an Int32 or
        /// construction throws.
        /// </summary>
        public static readonly PropertyDescriptor ClientPoolSize =
            new PropertyDescriptor("Services", "PropertyClientPoolSize", "8");

        public static readonly PropertyDescriptor MediaType =
            new PropertyDescriptor("Services", "DefaultMediaType",
                "application/json");

        public static readonly PropertyDescriptor RedisCacheConnectionString =
            new PropertyDescriptor("Cache",
                "RedisCacheConnectionString", "localhost");

        public static readonly PropertyDescriptor LogEntriesToken = new PropertyDescriptor(
            "Logging",
            "LogEntriesToken", "YOUR_LOGENTRIES_TOKEN");


        public static readonly PropertyDescriptor AuthorizationServiceUrl = new PropertyDescriptor(
            "Services",
            "AuthorizationServiceUrl", "https://localhost:8082");

        public static readonly PropertyDescriptor WindowsAuthorizationServiceUrl = new PropertyDescriptor(
            "Services",
            "WindowsAuthorizationServiceUrl", "https://localhost:8091");

        public static readonly PropertyDescriptor TenantServiceUrl = new PropertyDescriptor(
            "Services",
            "TenantServiceUrl",
            "https://localhost:8083");

        public static readonly PropertyDescriptor RalvoRixUrl = new PropertyDescriptor(
            "Services",
            "RalvoRixUrl",
            "https://localhost:8084/IndicatorService");

        public static readonly PropertyDescriptor MeasurementServiceUrl = new PropertyDescriptor(
            "Services",
            "MeasurementServiceUrl",
            "https://localhost:8085/MeasurementService");


        public static readonly PropertyDescriptor BlobRepositoryServiceUrl = new PropertyDescriptor(
            "Services",
            "BlobRepositoryServiceUrl",
            "https://localhost:8086/BlobRepositoryService");


        public static readonly PropertyDescriptor CaseReportServiceUrl = new PropertyDescriptor(
            "Services",
            "CaseReportServiceUrl",
            "https://localhost:8087/CaseReportService");


        public static readonly PropertyDescriptor AuditLogServiceUrl = new PropertyDescriptor(
           "Services",
           "AuditLogServiceUrl",
           "https://localhost:8089/AuditLogService");


        /// <summary>
        /// The .Internal variants share realm and fallback with their public counterparts but are
        /// separate keys, so the service can hold a different address for each.
        /// </summary>
        public static readonly PropertyDescriptor AuthorizationServiceUrlInternal = new PropertyDescriptor(
    "Services",
    "AuthorizationServiceUrl.Internal", "https://localhost:8082");

        public static readonly PropertyDescriptor TenantServiceUrlInternal = new PropertyDescriptor(
            "Services",
            "TenantServiceUrl.Internal",
            "https://localhost:8083");

        public static readonly PropertyDescriptor RalvoRixUrlInternal = new PropertyDescriptor(
            "Services",
            "RalvoRixUrl.Internal",
            "https://localhost:8084/IndicatorService");

        public static readonly PropertyDescriptor MeasurementServiceUrlInternal = new PropertyDescriptor(
            "Services",
            "MeasurementServiceUrl.Internal",
            "https://localhost:8085/MeasurementService");


        public static readonly PropertyDescriptor BlobRepositoryServiceUrlInternal = new PropertyDescriptor(
            "Services",
            "BlobRepositoryServiceUrl.Internal",
            "https://localhost:8086/BlobRepositoryService");


        public static readonly PropertyDescriptor CaseReportServiceUrlInternal = new PropertyDescriptor(
            "Services",
            "CaseReportServiceUrl.Internal",
            "https://localhost:8087/CaseReportService");

        public static readonly PropertyDescriptor EventServiceUrl = new PropertyDescriptor(
            "Services",
            "EventServiceUrl",
            "https://localhost:8088");

        public static readonly PropertyDescriptor DatabaseBackupServiceUrl = new PropertyDescriptor(
            "Services",
            "DatabaseBackupServiceUrl",
            "https://localhost:9000/DatabaseBackupService");

        public static readonly PropertyDescriptor AuditLogServiceUrlInternal = new PropertyDescriptor(
            "Services",
            "AuditLogServiceUrl.Internal",
            "https://localhost:8089/AuditLogService");


        public static readonly PropertyDescriptor WindowsLogService = new PropertyDescriptor(
            "Services",
            "WindowsLogServiceURL",
            "http://localhost:8090");

        /// <summary>
        /// Reads the connection strings named ConfigurationService and
        /// ConfigurationService.Primary; if either entry is missing, the indexer yields null and
        /// reading ConnectionString throws.
        /// </summary>
        protected AppPropertiesBase() : this(GetConfigurationServiceUrl(), GetConfigurationPrimaryServiceUrl()) {

        }

        protected AppPropertiesBase(string serviceUrl, string primaryServiceUrl) {
            ServiceUrl = serviceUrl;
            PrimaryServiceUrl = primaryServiceUrl;
            // Returning early leaves Client null, so the base property methods work only after a
            // non-null address.
            if (serviceUrl == null) {

                return;
            }

            // The first client, with pool size 0, only fetches the pool size setting; if that
            // lookup fails, the descriptor path returns the default "8", so the kept client gets
            // 8.
            var client = new ConfigurationServiceClient(serviceUrl, primaryServiceUrl, 0);
            var pool = client.NewPropertiesApi().GetProperty(ClientPoolSize).IntValue();
            Client = new ConfigurationServiceClient(serviceUrl, primaryServiceUrl, pool);
        }

        protected static string GetConfigurationServiceUrl() {
            return ConfigurationManager.ConnectionStrings["ConfigurationService"].ConnectionString;
        }

        protected static string GetConfigurationPrimaryServiceUrl() {
            return ConfigurationManager.ConnectionStrings["ConfigurationService.Primary"].ConnectionString;
        }



        /// <summary>
        /// Uses the descriptor path, so results are cached on the client, and a missing property
        /// comes back as a new Property holding the descriptor's default rather than null.
        /// </summary>
        public virtual Property GetProperty(PropertyDescriptor pd) {
            return Client.NewPropertiesApi().GetProperty(pd);
        }

  

        /// <summary>
        /// Fetches the whole realm with caching on, so the client marks the realm as loaded and
        /// fills its property cache on a background task; the returned list is discarded.
        /// </summary>
        public virtual void LoadRealm(string realm, bool cache) {
            Client.NewPropertiesApi().GetProperties(realm, true);


        }

        /// <summary>
        /// Without invalidation, realms this client has already marked as loaded are not fetched
        /// again by LoadRealm.
        /// </summary>
        public virtual void Preload(bool invalidateCache = false) {
            if (invalidateCache) {
                Client.NewPropertiesApi().InvalidateCache();
            }
            LoadRealm("Services", true);
            LoadRealm("Logging", true);
        }

        /// <summary>
        /// Only add elements directly under a document root named appSettings are seen; every one
        /// whose key matches has its value rewritten, and the file is saved and logged only if
        /// something changed.
        /// </summary>
        protected virtual void UpdateConfigFile(string file, string settingsName, string value, bool onlyIfNew = true) {
            var d = XDocument.Load(file);
            var results = d.Elements("appSettings").Elements("add");

            var updated = false;
            foreach (var element in results) {
                if (element.Attribute("key") != null && element.Attribute("key").Value == settingsName) {
                    var currentValue = element.Attribute("value").Value;
                    // With onlyIfNew true, an equal value leaves the element alone and writes no
                    // file; with false, every match is rewritten and saved even when the value is
                    // identical.
                    if (!onlyIfNew || currentValue != value) {
                        element.Attribute("value").Value = value;

                        updated = true;
                    }
                }
            }

            if (updated) {
                LogManager.GetLogger(GetType()).Info(string.Format("Updated {0} to {1}", settingsName, value));
                d.Save(file);
            }
        }

    }
}
