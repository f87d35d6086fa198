/*
 * Maps SignalR into the OWIN pipeline, then subscribes the gateway through the event client with a
 * callback URL made from the configured gateway URL plus /api/events/callback; a trailing slash in
 * that setting yields a double slash.
 */
using ConfigurationService.Client;
using EventService.Client;
using Owin;

namespace WebAppGatewayApi
{
    public class EventConfig
    {
        public static void Configure(IAppBuilder app, AppPropertiesBase appProperties, IEventClient eventClient)
        {
            app.MapSignalR();
            SubscribeToEvents(appProperties, eventClient);
        }

        private static void SubscribeToEvents(AppPropertiesBase appProperties, IEventClient eventClient)
        {
            var url = appProperties.GetProperty(AppProperties.WebAppGatewayUrl).StringValue() + "/api/events/callback";
            eventClient.SubscribeToEvents(url);
        }
    }
}
