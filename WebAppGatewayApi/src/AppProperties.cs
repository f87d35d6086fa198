/*
 * Extends the shared property base with this gateway's content, mail, web and gateway settings,
 * and holds the static Instance that Startup sets before any configuration is read. Preload runs
 * the base preload, then requests four property groups from the configuration client, then writes
 * the log token property into the application's AppSettings.config.
 */
using DorriNo.Common;
using ConfigurationService.Client;
using log4net;

namespace WebAppGatewayApi
{
    public class AppProperties : AppPropertiesBase
    {
        public static PropertyDescriptor WpServerUrlProperty = new PropertyDescriptor("Content", "WpServerUrl", "http://content-server.example");

        public static PropertyDescriptor MailHost = new PropertyDescriptor("Mail", "Host", "localhost");
        public static PropertyDescriptor MailUser = new PropertyDescriptor("Mail", "User", "");
        public static PropertyDescriptor MailPassword = new PropertyDescriptor("Mail", "Password", "");
        public static PropertyDescriptor MailFromAddress = new PropertyDescriptor("Mail", "FromAddress", "info@mail-sender.example");
        public static PropertyDescriptor WebUrl = new PropertyDescriptor("Web", "Url", "https://localhost");
        public static PropertyDescriptor WebAppGatewayUrl = new PropertyDescriptor("WebAppGateway", "Url", "https://localhost:9092");

        /// <summary>
        /// Typed as the base class and assigned once, at the start of Startup.Configuration, before
        /// Preload runs.
        /// </summary>
        public static AppPropertiesBase Instance { get; set; }

        public override void Preload(bool invalidateCache = false)
        {
            LogManager.GetLogger(GetType()).Info("Preloading configuration properties");
            base.Preload(invalidateCache);


            // Each group is requested through a new properties API object, and the returned values
            // are not kept.
            Client.NewPropertiesApi().GetPropertiesAsync("WebGatewayApi", true);
            Client.NewPropertiesApi().GetPropertiesAsync("Services", true);
            Client.NewPropertiesApi().GetPropertiesAsync("Content", true);
            Client.NewPropertiesApi().GetPropertiesAsync("Mail", true);

            // MapPath turns the application-relative path into a physical file path, so this step
            // relies on the ASP.NET hosting environment.
            var file = System.Web.Hosting.HostingEnvironment.MapPath("~/AppSettings.config");
            UpdateConfigFile(file, "Logentries.Token", GetProperty(LogEntriesToken).StringValue(), true);
        }
    }
}
