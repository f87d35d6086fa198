/*
 * Pushes events to SignalR clients of EventHub, either to every connection or to the group named
 * after a tenant. The hub context is fetched once from GlobalHost when this single instance is
 * built. SubscribeTenant and UnsubscribeTenant add or remove a connection in the tenant's group,
 * so TenantEvent reaches the connections subscribed under the same tenant name.
 */
using DorriNo.Common.Autofac;
using log4net;
using Microsoft.AspNet.SignalR;
using System.Threading.Tasks;
using WebAppGatewayApi.Dto;
using WebAppGatewayApi.Hubs;

namespace WebAppGatewayApi.Services.Private
{
    [SingleInstance]
    public class WebEventService : IWebEventService
    {
        readonly ILog log;
        private readonly IHubContext<IEventHubClient> eventHub;

        public WebEventService(ILog log)
        {
            this.log = log;
            eventHub = GlobalHost.ConnectionManager.GetHubContext<EventHub, IEventHubClient>();
        }

        public void TenantEvent(EventDto eventDto, string tenantName)
        {
            eventHub.Clients.Group(tenantName).Event(eventDto);
        }

        public void AllEvent(EventDto eventDto)
        {
            eventHub.Clients.All.Event(eventDto);
        }

        public Task SubscribeTenant(string connectionId, string tenantName)
        {
            log.Info($"Subscribe to events. ConnectionId: {connectionId}, Tenant: {tenantName}");
            return eventHub.Groups.Add(connectionId, tenantName);
        }

        public Task UnsubscribeTenant(string connectionId, string tenantName)
        {
            log.Info($"Unsubscribe from events. ConnectionId: {connectionId}, Tenant: {tenantName}");
            return eventHub.Groups.Remove(connectionId, tenantName);
        }
    }
}
