/*
 * Settings for the indicator gateway. Preload runs the base load, calls the properties API for
 * IndicatorGatewayApi, and then writes the log token setting into AppSettings.config under the web
 * app's root.
 */
using ConfigurationService.Client;
using System.Web.Hosting;


namespace IndicatorGatewayApi
{
    public class AppProperties : AppPropertiesBase
    {
        public static AppPropertiesBase Instance { get; set; }

        public override void Preload(bool invalidateCache = false) {
            base.Preload(invalidateCache);
            Client.NewPropertiesApi().GetProperties("IndicatorGatewayApi");

            var webConfigPath = HostingEnvironment.MapPath("~/AppSettings.config");

            UpdateConfigFile(webConfigPath, "Logentries.Token", GetProperty(LogEntriesToken).StringValue());
        }
    }
}
