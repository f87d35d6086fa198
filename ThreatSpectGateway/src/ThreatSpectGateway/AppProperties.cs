/*
 * Gateway settings object, kept in the static Instance, that extends the shared property base with
 * the gateway's base URL.
 */
using ConfigurationService.Client;

namespace ThreatSpectGateway
{
    public class AppProperties : AppPropertiesBase
    {
        public static readonly PropertyDescriptor ServiceBaseUrl = new PropertyDescriptor("ThreatSpectGateway", "BaseUrl", "http://*:8092");

        public static AppPropertiesBase Instance { get; set; }

        public override void Preload(bool invalidateCache = false)
        {
            base.Preload(invalidateCache);
            // After the base preload, also fetches the ThreatSpectGateway property group.
            Client.NewPropertiesApi().GetProperties("ThreatSpectGateway", true);
        }

    }
}
