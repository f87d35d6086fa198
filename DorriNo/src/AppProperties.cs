/*
 * Singleton configuration properties for the standalone app. SetDefaultSettings points the service
 * URL defaults at the local backend on the service port. Property lookups are built straight from
 * their descriptors, and realm loading and preloading do nothing.
 */
using ConfigurationService.Client;
using ConfigurationService.Dto;

namespace DorriNo.StandaloneApp
{
    /// <summary>
    /// Can be used to configure the Client applications by hooking into AppPropertiesBase and it being able to handle these properties.
    /// </summary>
    public class AppProperties : AppPropertiesBase
    {
        /// <summary>
        /// The initializer runs before the static constructor, which then replaces null with the
        /// single instance; the private constructor stops other code creating more.
        /// </summary>
        public static AppProperties Instance { get; } = null;
        /// <summary>
        /// Group "Services", key "StandaloneEvents"; SetDefaultSettings replaces the empty default.
        /// </summary>
        public static readonly PropertyDescriptor StandaloneEventsUrl = new PropertyDescriptor("Services", "StandaloneEvents", "");

        static AppProperties()
        {
            Instance = new AppProperties();
        }

        private AppProperties() : base()
        {
        }

        public override Property GetProperty(PropertyDescriptor pd)
        {
            return pd.ToProperty();
        }

        public static void SetDefaultSettings(int port)
        {
            var url = $"https://localhost:{port}";

            EventServiceUrl.Default                             = url + "/EventService";
            RalvoRixUrl.Default                 = url + "/IndicatorService";
            RalvoRixUrlInternal.Default         = url + "/IndicatorService";
            MeasurementServiceUrl.Default                       = url + "/MeasurementService";
            MeasurementServiceUrlInternal.Default               = url + "/MeasurementService";
            BlobRepositoryServiceUrl.Default                    = url + "/BlobRepositoryService";
            BlobRepositoryServiceUrlInternal.Default            = url + "/BlobRepositoryService";
            CaseReportServiceUrl.Default                        = url + "/CaseReportService";
            CaseReportServiceUrlInternal.Default                = url + "/CaseReportService";
            AuditLogServiceUrl.Default                          = url + "/AuditLogService";
            AuditLogServiceUrlInternal.Default                  = url + "/AuditLogService";

            WebAppGatewayApi.AppProperties.WebAppGatewayUrl.Default = url + "/WebGateway";
            AppProperties.StandaloneEventsUrl.Default           = url + "/StandaloneEvents";

            DatabaseBackupServiceUrl.Default                    = url + "/DatabaseBackupService";

            WindowsAuthorizationServiceUrl.Default              = url + "/WindowsAuthorizationService";
            WindowsLogService.Default                           = url + "/WindowsLogService";
        }

        /// <summary>
        /// Both overrides are empty, so no realm is loaded and nothing is preloaded or cached.
        /// </summary>
        public override void LoadRealm(string realm, bool cache)
        {
        }

        public override void Preload(bool invalidateCache = false)
        {
        }
    }
}
