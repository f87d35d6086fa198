/*
 * Declares the event service's base URL setting, defaulting to port 8088, and the settings
 * instance that Main sets and Startup reads.
 */
using ConfigurationService.Client;

namespace EventService
{
    public class AppProperties : AppPropertiesBase
    {
        public static readonly PropertyDescriptor ServiceBaseUrl = new PropertyDescriptor("EventService", "BaseUrl", "https://*:8088");

        public static AppPropertiesBase Instance { get; set; }
    }
}
