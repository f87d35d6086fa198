/*
 * Subscribes this app to the event service by passing it a callback URL built from the
 * StandaloneEvents address in AppProperties.
 */
using ConfigurationService.Client;
using EventService.Client;

namespace DorriNo.StandaloneApp.Backend.Initialisation
{
    public class EventConfig
    {
        public static void Configure(AppPropertiesBase appProperties, IEventClient eventClient)
        {
            // Ask the event service to call our StandaloneEvent Api whenever one is raised
            SubscribeToEvents(appProperties, eventClient);
        }

        private static void SubscribeToEvents(AppPropertiesBase appProperties, IEventClient eventClient)
        {
            var serviceUrl = appProperties.GetProperty(AppProperties.StandaloneEventsUrl).StringValue();
            // The suffix is appended as is, so a configured URL ending in a slash gives a double
            // slash in the callback.
            var eventCallbackUrl = serviceUrl + "/api/events/callback";
            eventClient.SubscribeToEvents(eventCallbackUrl);
        }
    }
}
