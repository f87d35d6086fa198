/*
 * Holds the product constants and reads the service port, web port and language from the
 * application configuration, then points the service URL defaults at the service port.
 */
using System.Configuration;
using System.Reflection;
using ConfigurationService.Client;

namespace DorriNo.StandaloneApp
{
    public class AppSettings
    {
        private const int DefaultServicePort = 9093;
        private const int DefaultWebPort = 7073;

        public const string ProductName = "Northwind DorriNo Pharma";
        public const string AssemblyName = "DorriNo";
        public const string DatabaseName = "dorrino.local";
        public const string InternalName = "dorrino";
        public const string ContactName = "Northwind";

        public const string NorriTorServiceName = "NorriTor";

        public static int ServicePort { get; set; }
        public static int WebPort { get; set; }
        public static string Language { get; set; }

        public static void LoadSettings()
        {
            // A missing or non-numeric value falls back to the default, so "abc" gives 9093; until
            // LoadSettings runs, both ports are 0.
            if (!int.TryParse(ConfigurationManager.AppSettings["ServicePort"], out var servicePort))
            {
                servicePort = DefaultServicePort;
            }
            ServicePort = servicePort;

            if (!int.TryParse(ConfigurationManager.AppSettings["WebPort"], out var webPort))
            {
                webPort = DefaultWebPort;
            }
            WebPort = webPort;

            // Null when the key is absent, which leaves the default culture in place.
            Language = ConfigurationManager.AppSettings["Language"];

            AppProperties.SetDefaultSettings(servicePort);
        }
    }
}
