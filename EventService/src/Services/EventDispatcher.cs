using System.Collections.Concurrent;
using ConfigurationService.Client;
using DorriNo.Common.Autofac;
using DorriNo.Common.Client;
using DorriNo.Common.Logging;
using EventService.Client;
using log4net;

namespace EventService.Services
{
    /// <summary>
    /// The subscribers, in memory: each service name has one callback URL, which a new subscription
    /// of that name replaces. Subscribers subscribe at their start-up, so a restart of this service
    /// loses them until they start again.
    /// </summary>
    [SingleInstance]
    public class EventDispatcher
    {
        private readonly ConcurrentDictionary<string, IEventCallback> subscribers = new ConcurrentDictionary<string, IEventCallback>();
        private readonly string mediaType;
        private readonly ILog log;

        public EventDispatcher(AppPropertiesBase appProperties, ILog log)
        {
            mediaType = appProperties.GetProperty(AppPropertiesBase.MediaType).StringValue();
            this.log = log;
        }

        public void Subscribe(string serviceName, string callbackUrl)
        {
            // Callbacks carry a one-use cipher token, as every service-to-service call does.
            subscribers[serviceName] = RestHttpClient.GetClient<IEventCallback>(callbackUrl, mediaType, true);
            log.Info($"{serviceName} subscribed with {callbackUrl}");
        }

        /// <summary>
        /// Sends the same EventDto, tenant included, to every subscriber without waiting: senders
        /// ignore the result, and a failed callback is only logged.
        /// </summary>
        public void Publish(EventDto eventDto)
        {
            foreach (var subscriber in subscribers)
            {
                subscriber.Value.Callback(eventDto).LogOnFaulted("Event callback to " + subscriber.Key);
            }
        }
    }
}
