/*
 * Sends events from a service to a central event service over HTTP, using a RestEase interface
 * that the Autofac module registers. EventClient holds the service name given at construction and
 * stamps it on every event it sends. Event posts without waiting for the result. TenantEvent looks
 * up the current tenant and then hands off to Event. IEventCallback describes the endpoint a
 * subscribing service exposes to receive events.
 */
using Autofac;
using DorriNo.Common.Client;
using DorriNo.Common.Token;
using RestEase;
using System.Threading.Tasks;

namespace EventService.Client
{
    public class EventClient : IEventClient
    {
        private readonly IEventApi eventApi;
        private readonly string serviceName;
        private readonly IComponentContext componentContext;

        public EventClient(IEventApi eventApi, string serviceName, IComponentContext componentContext)
        {
            this.eventApi = eventApi;
            this.serviceName = serviceName;
            this.componentContext = componentContext;
        }

        public void SubscribeToEvents(string callbackUrl)
        {
            // The Task from Subscribe is not awaited, so this returns before the request
            // completes.
            eventApi.Subscribe(serviceName, callbackUrl);
        }

        public void Event(EventType eventType, string itemData, string itemType, string userName, string tenantName)
        {
            // Task.Run queues the post on the thread pool and the task is discarded, so Event
            // returns at once and the caller never observes the outcome.
            Task.Run(() => eventApi.PostEvent(
                new EventDto
                {
                    EventType = eventType,
                    ItemData = itemData,
                    ItemType = itemType,
                    ServiceName = serviceName,
                    UserName = userName,
                    TenantName = tenantName
                }));
        }

        public void TenantEvent(EventType eventType, string itemData, string itemType, string userName)
        {
            // IUserContext is resolved on every call instead of being stored, so the tenant is the
            // one current when the event is raised.
            var tenantName = componentContext.Resolve<IUserContext>().CurrentTenant;
            Event(eventType, itemData, itemType, userName, tenantName);
        }
    }

    public class EventServiceModule : ClientModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            // With Autofac's default lifetime, each resolve of IEventApi runs this delegate and
            // builds a client from the module's ServiceUrl and MediaType.
            builder.Register(c => RestHttpClient.GetClient<IEventApi>(ServiceUrl, MediaType, true));
        }
    }

    public interface IEventApi
    {
        /// <summary>
        /// The serviceName argument fills the path segment, and callbackUrl is sent as a
        /// query-string value.
        /// </summary>
        [Post("/api/events/subscribe/{serviceName}")]
        Task Subscribe([Path] string serviceName, [Query] string callbackUrl);

        [Post("/api/events")]
        Task PostEvent([Body] EventDto eventDto);
    }

    public interface IEventCallback
    {
        /// <summary>
        /// The empty route posts to the client's base address itself, which is the callback URL the
        /// subscriber registered.
        /// </summary>
        [Post("")]
        Task Callback([Body]EventDto eventDto);
    }

    public interface IEventClient
    {
        void SubscribeToEvents(string callbackUrl);

        void Event(EventType eventType, string itemData, string itemType, string userName, string tenantName);

        void TenantEvent(EventType eventType, string itemData, string itemType, string userName);
    }
}
